/*
 * Holds a previous, current and next record of one record type, with no logic.
 */
namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
    public class PrevCurrNextSet<TRecord> where TRecord : IRecord
    {
        public TRecord Prev;

        public TRecord Current;

        public TRecord Next;
    }
}
