using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.Db
{
    /// <summary>
    /// Root element of a .defdb file: wraps one table definition, as Def wraps a DefView.
    /// </summary>
    [LanronoSerializable]
    public class DbDef
    {
        public DbDef()
        {
        }

        public DbDef(DefDb defDb)
        {
            DefDb = defDb;
        }

        public DefDb DefDb { get; set; }
    }
}
