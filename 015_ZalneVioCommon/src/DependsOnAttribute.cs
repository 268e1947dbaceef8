/*
 * Attribute that records which global rights or table rights something depends on. Each
 * constructor fills only its own array, so the other property stays null unless it is set later
 * through its public setter.
 */
using System;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common
{
    public class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(params GlobalRights[] globalRights)
        {
            GlobalRights = globalRights;
        }
        public DependsOnAttribute(params TableRights[] tableRights)
        {
            TableRights = tableRights;
        }

        public GlobalRights[] GlobalRights { get; set; }
        public TableRights[] TableRights { get; set; }
    }
}
