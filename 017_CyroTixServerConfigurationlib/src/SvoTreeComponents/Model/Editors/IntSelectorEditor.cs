/*
 * Defines a selector editor over integer choices, where the default follows the selected item
 * rather than a stored string. RemakeFromString builds one from a semicolon-separated list, the
 * copy constructor and CloneEditor duplicate the items, and both ReadDefaultValue and DefaultValue
 * are derived from SelectionItems.
 */
using System;
using System.Linq;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public class IntSelectorEditor : SingleValueSelectorEditorAdapter<int>
    {
        public override EditorValueTypes ValueType { get; } = EditorValueTypes.Int;
        public override Type ReturnType { get; } = typeof(Int32);
        public override IConfigConverter ConverterFromValueType { get; } = new IntConverter();

        public IntSelectorEditor()
        {
        }

        /// <summary>
        /// Each item becomes a new IntItem with a cloned display name and the same value and
        /// selection flag, so the copy does not share items with the source.
        /// </summary>
        public IntSelectorEditor(IntSelectorEditor toCopy)
        {
            foreach (var item in toCopy.SelectionItems)
            {
                SelectionItems.Add(new IntItem
                {
                    Value = item.Value,
                    DisplayName = (MultiLangString) item.DisplayName.Clone(),
                    IsSelected = item.IsSelected
                });
            }
            DefaultValue = toCopy.DefaultValue;
        }

        public static IntSelectorEditor RemakeFromString(string input)
        {
            var editor = new IntSelectorEditor();
            if (String.IsNullOrEmpty(input))
            {
                return editor;
            }
            // Split on a non-empty string always returns at least one entry, so after the loop
            // there is at least one item, and the first one is then marked selected, which makes
            // it the default.
            var wert = input.Split(';');
            int i = 1;
            foreach (var s in wert)
            {
                int result;
                // Entries that are not integers get their 1-based position as value; for "a;5;b"
                // the values are 1, 5 and 3, and each raw entry becomes the display name.
                if (!Int32.TryParse(s, out result))
                {
                    result = i;
                }
                editor.SelectionItems.Add(new IntItem
                {
                    Value = result,
                    DisplayName = new MultiLangString(s, false)
                });
                i++;
            }

            ((IntItem)editor.SelectionItems.First()).IsSelected = true;
            editor.DefaultValue = ((IntItem)editor.SelectionItems.First()).Value + "";

            return editor;
        }

        /// <summary>
        /// Order of precedence: the selected item's value, then DefaultValue parsed as an integer,
        /// then 1; since DefaultValue here falls back to the first item or "0", an editor without
        /// items yields 0.
        /// </summary>
        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            var selectedItem = SelectionItems.FirstOrDefault(n => n.IsSelected);
            if (selectedItem != null)
            {
                return selectedItem.Value;
            }
            if (String.IsNullOrEmpty(DefaultValue))
            {
                return 1;
            }
            int result;
            if (Int32.TryParse(DefaultValue, out result))
            {
                return result;
            }
            return 1;
        }

        /// <summary>
        /// Derived entirely from SelectionItems: the selected item, otherwise the first item,
        /// otherwise "0"; assignments are ignored.
        /// </summary>
        public override string DefaultValue
        {
            get
            {
                var vv = SelectionItems.FirstOrDefault(n => n.IsSelected);
                if (vv == null)
                {
                    vv = SelectionItems.FirstOrDefault();
                }
                if (vv == null)
                {
                    return "0";
                }
                return vv.Value + "";
            }
            set { }
        }

        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            return objectToCopy;
        }

        public override Editor CloneEditor()
        {
            return new IntSelectorEditor(this);
        }

        public override SingleValueSelectorItemType ItemType => SingleValueSelectorItemType.Integer;
    }
}
