/*
 * A restriction target that matches exactly one table by name. IsTarget compares the incoming name
 * with Tablename using ordinal, case-sensitive string equality, so "Foo" does not match "foo".
 */
using System;
using System.Xml.Serialization;


namespace CyroTix.Restricts.Target.Impl
{
    ///<summary>
    /// Restriction target implementierung basierend auf der Tabelle
    ///</summary>
    [Serializable]
    public class DbTableRestrictionTarget : RestrictionTargetAdapter
    {
        public String Tablename { get; set; }

        private DbTableRestrictionTarget()
        {
        }

        public DbTableRestrictionTarget(String tablename)
        {
            Tablename = tablename;
        }

        public override bool IsTarget(string tbl)
        {
            // A null Tablename matches only a null argument. Brackets or whitespace in tbl must
            // already be stripped by the caller.
            if (Tablename == tbl)
            {
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            return String.Format("DbTableRestrictionTarget on {0}", Tablename);
        }
    }
}
