/*
 * Describes one sort key: a field id plus a direction, where null leaves the direction undefined.
 */
using System;

namespace CyroTix.DBLayer.Traditional.API
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{FId} -> {DescText}")]
    public class FieldOrder
    {
        public int FId { get; private set; }
        /// <summary>
        /// null = undefined, true = desc, false = asc
        /// </summary>
        public bool? Descending { get; private set; }

        /// <summary>
        /// Both null and false read as "asc", so this text cannot tell an undefined direction from
        /// ascending.
        /// </summary>
        public string DescText => Descending == null || Descending == false ? "asc" : "desc";

        /// <summary>
        /// Leaving out descending gives false, meaning ascending, so an undefined direction needs
        /// an explicit null.
        /// </summary>
        public FieldOrder(int fId, bool? descending = false)
        {
            FId = fId;
            Descending = descending;
        }
    }
}
