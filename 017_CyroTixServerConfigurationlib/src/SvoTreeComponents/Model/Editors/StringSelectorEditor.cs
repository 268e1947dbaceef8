using System;
using System.Linq;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    /// <summary>
    /// Selector whose choices are texts; the chosen text is stored as it is.
    /// </summary>
    [Serializable]
    public class StringSelectorEditor : SingleValueSelectorEditorAdapter<string>
    {
        public override EditorValueTypes ValueType { get; } = EditorValueTypes.String;
        public override Type ReturnType { get; } = typeof(string);
        public override IConfigConverter ConverterFromValueType { get; } = new StaticStringConverter();

        public StringSelectorEditor()
        {
        }

        /// <summary>
        /// Copies the items of the given selector (a null selector gives an empty one).
        /// </summary>
        public StringSelectorEditor(StringSelectorEditor toCopy)
        {
            if (toCopy == null)
            {
                return;
            }
            foreach (var item in toCopy.SelectionItems)
            {
                SelectionItems.Add(new StringItem
                {
                    Value = item.Value,
                    DisplayName = (MultiLangString) item.DisplayName.Clone(),
                    IsSelected = item.IsSelected
                });
            }
            PanelType = toCopy.PanelType;
        }

        /// <summary>
        /// Each entry separated by a semicolon becomes one item with that text; the first is
        /// selected.
        /// </summary>
        public static StringSelectorEditor RemakeFromString(string input)
        {
            var editor = new StringSelectorEditor();
            if (String.IsNullOrEmpty(input))
            {
                return editor;
            }
            foreach (var s in input.Split(';'))
            {
                editor.SelectionItems.Add(new StringItem { Value = s, DisplayName = new MultiLangString(s, false) });
            }
            editor.SelectionItems.First().IsSelected = true;
            return editor;
        }

        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            // The selected item wins; with nothing selected the first item, else an empty text.
            var item = SelectionItems.FirstOrDefault(n => n.IsSelected) ?? SelectionItems.FirstOrDefault();
            return item?.Value ?? string.Empty;
        }

        /// <summary>
        /// Follows the selection; setting it is ignored, as with the integer selector.
        /// </summary>
        public override string DefaultValue
        {
            get { return (string) ReadDefaultValue(PackageId, LHLangs.Default); }
            set { }
        }

        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            return objectToCopy;
        }

        public override Editor CloneEditor()
        {
            return new StringSelectorEditor(this);
        }

        public override SingleValueSelectorItemType ItemType => SingleValueSelectorItemType.String;
    }
}
