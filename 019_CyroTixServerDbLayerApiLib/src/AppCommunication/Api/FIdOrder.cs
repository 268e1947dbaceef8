/*
 * Pairs a sort direction with the numeric field id to order by, plus an optional second field id.
 * The enum overload casts to int and chains to the two-argument constructor, which leaves
 * CorrespondingFId null.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    [System.Serializable]
    public sealed class FIdOrder
    {
        public FIdOrder(DbOrder order, int fId, int? correspondingFId = null)
        {
            this.Order = order;
            this.FId = fId;
            this.CorrespondingFId = correspondingFId;
        }

        /// <summary>
        /// A call with exactly two arguments binds here, not to the optional-parameter overload, so
        /// CorrespondingFId keeps its default of null.
        /// </summary>
        public FIdOrder(DbOrder order, int fId)
        {
            this.Order = order;
            this.FId = fId;
        }

        public FIdOrder(DbOrder order, FKenns fId) : this(order, (int) fId)
        {
        }

        public int? CorrespondingFId { get; private set; }

        public int FId { get; private set; }

        public DbOrder Order { get; private set; }
    }
}
