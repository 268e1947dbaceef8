namespace CyroTix.Server.VfmApi.Lib.Model
{
    using CyroTix.Framework.Serialization;
    using System;
    using CyroTix.DefLib.Common.Enum;

    /// <summary>
    /// Class required for search
    /// </summary>
    [Serializable]
    [LanronoSerializableAttribute]
    public class SearchTableAndField
    {
        /// <summary>
        /// Table number
        /// </summary>
        public int TableNo;
        /// <summary>
        /// Field id
        /// </summary>
        public int FId;

        /// <summary>
        /// Constructor for jsapi
        /// </summary>
        public SearchTableAndField()
        {
        }

        /// <summary>
        /// Constructor for SearchTableAndField with table and field
        /// </summary>
        /// <param name="tblNo"></param>
        /// <param name="fId"></param>
        public SearchTableAndField(int tblNo, int fId)
        {
            this.TableNo = tblNo;
            this.FId = fId;
        }

        /// <summary>
        /// Constructor for SearchTableAndField with table and FKEnns
        /// </summary>
        /// <param name="tblNo"></param>
        /// <param name="fId"></param>
        public SearchTableAndField(int tblNo, FKenns fId)
        {
            this.TableNo = tblNo;
            // The enum is stored as its underlying integer, so both constructors give the same FId
            // for the same field.
            this.FId = (int)fId;
        }

        /// <summary>
        /// Hash code implementation
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // XOR of table and field. For example, table 3 with field 5 and table 5 with field 3
            // both give 6. Any pair of equal numbers gives 0.
            return (this.TableNo ^ this.FId);
        }
    }
}
