/*
 * Collects the property fields of a DefView by looking up each defined field id only in the view's
 * own DefDb, so fields of other tables are never resolved here. Ids the DefDb lacks are skipped.
 */
using System.Collections.Generic;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    using Core.View;
    using PropertyView_Base = Core.View.PropertyView;

    public class PropertyView
    {
        public PropertyView(DefView defView)
        {
            DefView = defView;
            PropertyViewBase = defView.DefViewBase.PropertyView;
            PropertyFields = new List<PropertyField>();
            foreach (var propertyField in PropertyViewBase.PropertyFields)
            {
                var dbField = defView.DefDb.FieldsFId(propertyField.FId);
                if (null == dbField) continue;
                PropertyFields.Add(new PropertyField(propertyField, dbField));
            }
        }

        public DefView DefView { private get; set; }

        private PropertyView_Base PropertyViewBase { get; }

        /// <summary>
        /// Not cached: each read builds a new MultiLangString, or returns the DefView's name when
        /// the definition has none.
        /// </summary>
        public MultiLangString Name => PropertyViewBase.Name != null ? new MultiLangString(PropertyViewBase.Name) : DefView.Name;

        public List<PropertyField> PropertyFields { get; }
    }
}
