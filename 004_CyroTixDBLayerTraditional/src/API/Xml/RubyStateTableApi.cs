/*
 * Reads field values of records as text, evaluated in the change range and session supplied at
 * construction, and returns null instead of throwing.
 */
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    public class RubyStateTableApi
    {
        private IRecord _record;
        private ChangeRangeAdapter _currentChangeRange;
        public string InstallId { get; set; }

        public RubyStateTableApi(IRecord record, ChangeRangeAdapter currentChangeRange, IApiSession session, string installId)
        {
            _currentChangeRange = currentChangeRange;
            _record = record;
            Session = session;
            InstallId = installId;
        }

        public string Value(int fkenn)
        {
            try
            {
                // The field number is mapped to a field id through the record's own DefDb; a null
                // record, a null value or any exception all yield null.
                return _record == null ? null : _record.Value<object>(_currentChangeRange, _record.Key.DefDb().FieldsFId(fkenn), Session, null)?.ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Value reads Session at call time, so replacing it affects later reads.
        /// </summary>
        public IApiSession Session { get; set; }

        public string Value(object record, int fkenn)
        {
            try
            {
                // Works on any record passed in, not only the one held; a non-IRecord argument
                // yields null.
                if (record is IRecord)
                {
                    var rec = record as IRecord;
                    return rec.Value<object>(_currentChangeRange, rec.Key.DefDb().FieldsFId(fkenn), Session, null)
                        ?.ToString();
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
