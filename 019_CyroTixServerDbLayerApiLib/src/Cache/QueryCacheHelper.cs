/*
 * Static helpers for strategies that recognise simple queries: IsArg picks out a single-field
 * lookup, and GuidFromObject turns an argument value into a Guid.
 */
using System;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Server.DbLayer.Api.Lib.Cache
{
    public static class QueryCacheHelper
    {
        /// <summary>
        /// Returns the only argument when where is empty, exactly one FIdArg is given, and its FId
        /// equals one of fkenns cast to int. Any extra argument, a non-FIdArg value or a non-empty
        /// where gives null.
        /// </summary>
        public static FIdArg IsArg(string where, SqlArgSet values, params FKenns[] fkenns)
        {
            if (!string.IsNullOrEmpty(where))
            {
                return null;
            }

            if (values == null || values.Count != 1 || !(values[0] is FIdArg sqlArg))
            {
                return null;
            }
            
            var fid = sqlArg.FId;
            
            return fkenns.Select(fkenn => (int) fkenn).Any(fid2 => fid == fid2) ? sqlArg : null;
        }
        
        /// <summary>
        /// A Guid is returned as is and a string is parsed. Null, other types and unparsable
        /// strings give Guid.Empty, because TryParse leaves the out value at default on failure.
        /// </summary>
        public static Guid GuidFromObject(object o)
        {
            if (o is Guid)
            {
                return (Guid) o;
            }

            if (!(o is string str))
            {
                return Guid.Empty;
            }

            Guid guid;
            Guid.TryParse(str, out guid);
            return guid;
        }
    }
}
