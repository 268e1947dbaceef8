/*
 * Gives access to field values of one record, read through the app context given at construction.
 */
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    public class RubyRecordApi
    {
        private IRecord _record;
        private IAppContext _appContext;

        public RubyRecordApi(IAppContext context, IRecord record)
        {
            _appContext = context;
            _record = record;
        }

        public string Value(int fkenn)
        {
            // The field is chosen by its number fkenn and the value is returned as a string.
            return StateTableAccess.GetFieldValue<string>(_appContext, fkenn, _record);
        }

    }
}
