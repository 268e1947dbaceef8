using System.Collections.Generic;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Card of the mobile app: fields, separators and drawn texts in display order.
    /// </summary>
    [LanronoSerializable]
    public class MobileView
    {
        [XmlArrayItem(typeof(MobileField))]
        [XmlArrayItem(typeof(MobileSeparator))]
        [XmlArrayItem(typeof(MobileDrawnField))]
        public List<IMobileElement> MobileElements { get; set; }

        /// <summary>
        /// Links the mobile fields like the catalog view does; designerMode is not read.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode, Dictionary<int, DefDb> defDbs)
        {
            if (MobileElements == null)
            {
                return;
            }
            var fields = new List<MobileField>();
            foreach (var element in MobileElements)
            {
                if (element is MobileField field)
                {
                    fields.Add(field);
                }
            }
            PackagedFieldAdapter.WireUpFields(fields, defDb, defDbs);
        }
    }
}
