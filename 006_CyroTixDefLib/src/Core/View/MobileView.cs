using System.Collections.Generic;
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
        public List<MobileElement> MobileElements { get; set; }

        /// <summary>
        /// Links each mobile field to the field of the view's table with the same FId; a field with
        /// no match keeps its earlier DbField. designerMode and defDbs are not read.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode, Dictionary<int, DefDb> defDbs)
        {
            if (MobileElements == null)
            {
                return;
            }
            foreach (var element in MobileElements)
            {
                if (element is MobileField field)
                {
                    var defField = defDb.FieldsFId(field.FId);
                    if (defField != null)
                    {
                        field.DbField = defField;
                    }
                }
            }
        }
    }
}
