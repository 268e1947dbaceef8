using System.Collections.Generic;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View.Mobile
{
    /// <summary>
    /// Sub-trans table of the mobile app.
    /// </summary>
    [LanronoSerializable]
    public class MobileUtransTableView
    {
        public List<MobileUtransTableField> MobileUtransFields { get; set; }
    }
}
