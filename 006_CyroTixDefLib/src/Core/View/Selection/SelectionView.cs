using System.Collections.Generic;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View.Selection
{
    /// <summary>
    /// Selection view: its fields and the trans and sub-trans tables offered with it.
    /// </summary>
    [LanronoSerializable]
    public class SelectionView
    {
        public MultiLangString Name { get; set; }

        public List<SelectionField> SelectionFields { get; set; }

        public List<TransChild> Transes { get; set; }

        public List<UTransChild> UTranses { get; set; }

        /// <summary>
        /// Links each field to its definition by FId in the view's own table; a field with no match
        /// keeps its earlier DbField. designerMode is not read.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode)
        {
            if (SelectionFields == null)
            {
                return;
            }
            foreach (var field in SelectionFields)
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
