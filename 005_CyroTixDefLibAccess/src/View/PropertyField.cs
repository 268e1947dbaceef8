/*
 * Joins a property definition with its database Field. Name uses the definition's name when
 * present, otherwise the field's name, and is cached after the first read. DisplayType defers to
 * the field whenever the definition says Default.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    using Core.Enum;
    using Db;
    using Core.View;
    using PropertyField_Base = Core.View.PropertyField;

    public class PropertyField : IViewField, IFieldBase
    {
        public PropertyField(PropertyField_Base propertyFieldBase, Field dbField)
        {
            PropertyFieldBase = propertyFieldBase;
            DbField = dbField;
        }

        private PropertyField_Base PropertyFieldBase { get; }

        public Field DbField { get; }

        public int FId => DbField.FId;

        private MultiLangString _name;
        public MultiLangString Name => _name ?? (_name = PropertyFieldBase.Name != null ? new MultiLangString(PropertyFieldBase.Name) : DbField.Name);

        public MultiLangString Tooltip { get; }

        public int[] PackageId => PropertyFieldBase.PackageId;

        public int CatalogSourceFId { get; }

        public DisplayTypes DisplayType
        {
            get
            {
                if (PropertyFieldBase.DisplayType == DisplayTypes.Default) return DbField.DisplayType;
                return PropertyFieldBase.DisplayType;
            }
        }
    }
}
