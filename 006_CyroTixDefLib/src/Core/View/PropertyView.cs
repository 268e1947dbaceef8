using System.Collections.Generic;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class PropertyView : IView
    {
        public MultiLangString Name { get; set; }

        public List<PropertyField> PropertyFields { get; set; }

        public ViewType ViewType => ViewType.PropertyView;

        /// <summary>
        /// Links each field to its definition by FId; a field with no match keeps its earlier
        /// DbField. designerMode is not read.
        /// </summary>
        internal void WireUp(DefDb defDb, bool designerMode)
        {
            if (PropertyFields == null)
            {
                return;
            }
            foreach (var field in PropertyFields)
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
