/*
 * Presents one field of an Erb range by merging its view-level definition with the database field
 * of the same id. The database field is found through the range's view and cached on first use.
 * Name, Unit and Tooltip use the view's text when it is set and the database field's text
 * otherwise. Mandatory, read-only and display type combine both sources.
 */
using System.Diagnostics;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.MultiLang;
using CyroTix.DefLib.Access.Db;
using Field = CyroTix.DefLib.Access.Db.Field;

namespace CyroTix.DefLib.Access.View.Erb
{
    [DebuggerDisplay("{Fid} ({Name})")]
    public class ErbField : IViewField, IFieldBase
    {
        public ErbField(ErbRange erbRange, Core.View.ErbField erbFieldBase)
        {
            ErbRange = erbRange;
            ErbFieldBase = erbFieldBase;
        }

        public int FId => ErbFieldBase.FId;

        /// <summary>
        /// When the lookup returns null nothing is cached, so every later access repeats it.
        /// </summary>
        public Field DbField => _dbField ?? (_dbField = ErbRange.ErbView.DefView.DefDb.FieldsFId(ErbFieldBase.FId));
        private Field _dbField;

        public ErbRange ErbRange { get; }
        public Core.View.ErbField ErbFieldBase { get; }
        public MultiLangString Name => _name ?? (_name = new MultiLangString(ErbFieldBase.Name ?? DbField.Name));
        private MultiLangString _name;
        public MultiLangString Unit => _unit ?? (_unit = new MultiLangString(ErbFieldBase.Unit ?? DbField.Unit));
        private MultiLangString _unit;
        public MultiLangString Tooltip => _tooltip ?? (_tooltip = new MultiLangString(ErbFieldBase.Tooltip ?? DbField.Tooltip));
        private MultiLangString _tooltip;
        /// <summary>
        /// Has no database fallback; stays null when the view defines no View text.
        /// </summary>
        public MultiLangString View => _view ?? (_view = (ErbFieldBase.View != null ? new MultiLangString(ErbFieldBase.View) : null));
        private MultiLangString _view;
        /// <summary>
        /// Either source marking the field mandatory makes it mandatory, so the view can add the
        /// rule but not remove it.
        /// </summary>
        public bool IsMandatory => DbField.IsMandatory || ErbFieldBase.IsMandatory;
        /// <summary>
        /// Read-only when the database field is not editable, whatever the view says.
        /// </summary>
        public bool IsReadonly => !DbField.IsEditable || ErbFieldBase.IsReadonly;
        public double Width => ErbFieldBase.Width;
        public int CatalogSourceFId { get; }
        /// <summary>
        /// A view value of Default hands the choice to the database field.
        /// </summary>
        public DisplayTypes DisplayType => ErbFieldBase.DisplayType == DisplayTypes.Default ? DbField.DisplayType : ErbFieldBase.DisplayType;
    }
}
