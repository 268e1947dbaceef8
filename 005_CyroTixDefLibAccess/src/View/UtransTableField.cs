/*
 * Represents a column of a utrans table, joining its definition with the database Field and
 * deciding whether the column can be edited. TableNo falls back to the field's own table when the
 * definition gives a number below 1. Name and Width come from the definition when set and from the
 * field otherwise, and are cached on first read.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    using Core.Enum;
    using Db;
    using Core.View;
    using Common.Enum;
    using UtransTableField_Base = Core.View.UtransTableField;

    public class UtransTableField : IViewField, IFieldBase
    {
        #region fields

        private MultiLangString _name;
        private int? _width;

        #endregion

        public UtransTableField()
        {
        }

        public UtransTableField(UtransTableField_Base utransTableFieldBase, Field dbField, bool isEditable)
        {
            UtransTableFieldBase = utransTableFieldBase;
            DbField = dbField;
            TableNo = utransTableFieldBase.TableNo < 1 ? dbField.Table.TableNo : utransTableFieldBase.TableNo;
            IsEditable = isEditable;
            // A column shown from a table other than its field's own is made read-only here,
            // whatever was passed in; for example, definition table 7 with a field of table 3.
            if (TableNo != dbField.Table.TableNo)
            {
                IsEditable = false;
            }
        }

        public UtransTableField_Base UtransTableFieldBase { get; set; }

        public Field DbField { get; set; }

        public int FId => DbField.FId;

        public MultiLangString Name => _name ?? (_name = UtransTableFieldBase.Name != null ? new MultiLangString(UtransTableFieldBase.Name) : DbField.Name);

        public MultiLangString Tooltip { get; }

        public int CatalogSourceFId { get; }

        public DisplayTypes DisplayType { get; }

        public int Width
        {
            get
            {
                if (_width.HasValue) return _width.Value;

                // A width of 0 means unset and is replaced by a type default. Catalog fields are
                // not in the 80 group here and get 100.
                if (UtransTableFieldBase.Width == 0)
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
                                // Number, decimal, currency and date columns default to 80, image
                                // and symbol columns to 60.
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
                    _width = UtransTableFieldBase.Width;
                }

                return _width.Value;
            }
        }

        public int[] PackageId => UtransTableFieldBase.PackageId;

        public int TableNo { get; }

        public bool IsEditable { get; set; }
    }
}
