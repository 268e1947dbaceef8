/*
 * Wraps a SQL parameter value together with the numeric field id whose column it is compared
 * against. When no key is given, the parameter key becomes "f" plus the id, so field 12 yields key
 * "f12". The overloads that take FKenns convert the enum to its integer id and pass it on
 * unchanged.
 */
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    [System.Serializable]
    public sealed class FIdArg : SqlArg
    {
        public FIdArg(int fId, object value, string key = null, bool useCast = false) : base(key ?? "f" + fId, value)
        {
            this.FId = fId;
            this.Value = value;
            // Only stored here; this class does nothing further with the flag.
            this.Cast = useCast;
        }

        public FIdArg(int fId, object value, bool useCast) : this(fId, value, null, useCast)
        {
        }

        public FIdArg(FKenns fId, object value, bool useCast) : this(fId, value, null, useCast)
        {
        }

        public FIdArg(FKenns fId, object value, string key = null, bool useCast = false) : this((int) fId, value, key,
            useCast)
        {
        }

        public bool Cast { get; private set; }

        public int FId { get; private set; }
    }
}
