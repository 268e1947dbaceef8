/*
 * Wraps a core drawn-field definition on a card grid, with its optional database counterpart. It
 * exposes the core settings, a color normalised for parsing, and a display mode chosen at
 * construction. A value handed to the constructor forces value display, and the Value property
 * yields text only for such fields that have no FId.
 */
using System;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Colors;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    public class CardDrawnField : CardItem
    {
        public DrawnField BaseDrawnField { get; }
        public Db.DrawnField DbDrawnField { get; }

        public FieldType FieldType
        {
            // Falls back to FieldType.None when there is no database drawn field.
            get { return DbDrawnField?.FieldType ?? FieldType.None; }
        }

        /// <summary>
        /// ACHTUNG FId implementiert!!!!
        /// </summary>
        public MultiLangString Value
        {
            get
            {
                // Text is returned only for fields with FId 0 in value mode. When no value was
                // passed in, it is built once from the core definition's Value and cached.
                if(BaseDrawnField.FId == 0 && Display == DisplayElement.Value)
                {
                    return _value ?? (_value = new MultiLangString(BaseDrawnField.Value, false));
                }

                return null;
            }
        }

        public ColorWrapper Color
        {
            get
            {
                if(string.IsNullOrEmpty(BaseDrawnField.Color))
                    return null;

                // "&H" and any remaining "&" become "#" before parsing, so "&H..." is read as
                // "#...".
                return ColorWrapper.ParseColor(BaseDrawnField.Color.Replace("&H", "#").Replace("&", "#"), false);
            }
        }

        private MultiLangString _value;

        public DrawnFieldKind Kind
        {
            get { return BaseDrawnField.Kind; }
        }
        
        public bool Italic
        {
            get { return BaseDrawnField.Italic; }
        }
        
        public bool Bold
        {
            get { return BaseDrawnField.Bold; }
        }

        public int FId
        {
            get { return BaseDrawnField.FId; }
        }

        public int RefField
        {
            // Yields 0 when there is no core definition.
            get { return BaseDrawnField?.RefField ?? 0; }
        }
        
        public int CatField
        {
            get { return BaseDrawnField?.CatField ?? 0; }
        }
        /// <summary>
        /// Image oder value
        /// Wird bestimmt anhand des übergebenen Werts und BaseDrawnField.Display
        /// </summary>
        public DisplayElement Display { get; }

        public int PackageId
        {
            get { return BaseDrawnField.PackageId; }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return BaseDrawnField.HorizontalAlignment; }
        }

        /// <summary>
        /// The grid position and spans come from the core definition.
        /// </summary>
        internal CardDrawnField(DrawnField baseField, Db.DrawnField dbDrawnField, MultiLangString value = null) : base(baseField.Column, baseField.Row, baseField.Colspan, baseField.Rowspan)
        {
            BaseDrawnField = baseField;
            DbDrawnField   = dbDrawnField;

            if(value != null)
            {
                Display = DisplayElement.Value;
                _value = value;
            }
            else
            {
                // Without a passed value, Display becomes Text only when the core definition asks
                // for text; otherwise it keeps the enum's default value.
                if(BaseDrawnField.Display == DisplayElement.Text)
                {
                    Display = DisplayElement.Text;
                }
            }
        }

        public override string ToString()
        {
            // The value text is included only when FId is 0.
            return $"[CardDrawnField(FieldType={FieldType},Value={(BaseDrawnField.FId == 0 ? (string)Value : "")})]";
        }
    }
}
