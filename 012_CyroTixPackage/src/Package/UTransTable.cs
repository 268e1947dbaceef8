/*
 * Table subtype used in TransTable.UTranses and Tables.UTranses; it adds no members.
 */
using System;
using CyroTix.Framework.Serialization;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class UTransTable : Table
    {
        public UTransTable()
        {
        }
    }
}
