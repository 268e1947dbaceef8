/*
 * Presents one overview column, joining its view definition with the database Field it refers to.
 * Name, Width and DisplayType use the definition's value when it is set and fall back to the
 * database field otherwise. Name and Width are worked out on first read and then cached.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    using Core.Enum;
    using Core.View;
    using Db;
    using Common.Enum;
    using OverviewField_Base = Core.View.OverviewField;

    public class OverviewField : IViewField, IFieldBase
    {
        #region fields

        private MultiLangString _name;
        private int? _width;

        #endregion

        public OverviewField()
        {
        }

        public OverviewField(OverviewField_Base overviewFieldBase, Field dbField)
        {
            OverviewFieldBase = overviewFieldBase;
            DbField = dbField;
            // A definition TableNo below 1 means the field's own table; for example, 0 with a
            // field from table 4 gives 4.
            TableNo = overviewFieldBase.TableNo < 1 ? dbField.Table.TableNo : overviewFieldBase.TableNo;
            CatalogSourceFId = overviewFieldBase.CatalogSourceFId;
        }

        public OverviewField_Base OverviewFieldBase { get; set; }

        public Field DbField { get; set; }

        public int FId => DbField.FId;

        /// <summary>
        /// The definition's name is copied into a new MultiLangString; without one, the database
        /// field's name object is returned as is.
        /// </summary>
        public MultiLangString Name => _name ?? (_name = OverviewFieldBase.Name != null ? new MultiLangString(OverviewFieldBase.Name) : DbField.Name);

        public MultiLangString Tooltip { get; }

        public int Width
        {
            get
            {
                if (_width.HasValue) return _width.Value;

                // A width of 0 means unset and is replaced by a default based on field type. Any
                // other value, a negative one included, is used as given.
                if (OverviewFieldBase.Width == 0)
                {
                    if (null == DbField) _width = 100;
                    else
                    {
                        switch (DbField.FieldType)
                        {
                            case FieldType.Number:
                            case FieldType.Decimal:
                            case FieldType.Currency:
                            case FieldType.Date:
                            case FieldType.Catalog:
                                // Number, decimal, currency, date and catalog columns default to
                                // 80, image and symbol columns to 60, and all others, or a missing
                                // DbField, to 100.
                                _width = 80;
                                break;
                            case FieldType.Image:
                            case FieldType.Symbol:
                                _width = 60;
                                break;
                            default:
                                _width = 100;
                                break;
                        }
                    }
                }
                else
                {
                    _width = OverviewFieldBase.Width;
                }

                return _width.Value;
            }
        }

        public int[] PackageId => OverviewFieldBase.PackageId;

        public bool ShowInTree => OverviewFieldBase.ShowInTree;

        public int TableNo { get; }

        public int CatalogSourceFId { get; }

        public DisplayTypes DisplayType
        {
            get
            {
                // Default hands the choice to the database field's display type.
                if (OverviewFieldBase.DisplayType == DisplayTypes.Default) return DbField.DisplayType;
                return OverviewFieldBase.DisplayType;
            }
        }
    }
}
