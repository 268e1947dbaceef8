/*
 * Base of every restriction target: decides whether a table name falls under a restriction.
 */
using System;
using System.Xml.Serialization;
using CyroTix.Restricts.Target.Impl;

namespace CyroTix.Restricts.Target
{
    [Serializable]
    [XmlInclude(typeof(DbTableRestrictionTarget))]
    public abstract class RestrictionTargetAdapter
    {
        public abstract bool IsTarget(string tbl);
    }
}
