/*
 * Upgrades a package SVO XML document: it deserializes the tree, walks every DesignWithChildren
 * below each node recursively, and rewrites legacy parts into editor types. ComboBoxPanel,
 * RadioButtonPanel and KeyValuePanel items become StringSelectorEditor, IntSelectorEditor and
 * KeyValuePairListEditor at the same list position. Table cells without a sub-editor get one built
 * from their editor index, and selectors without a selected item get their first item selected,
 * with a note appended to Message. Each step reports whether it changed anything, and the combined
 * flag decides whether the tree is re-serialized or the input XML is returned untouched.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs;

namespace CyroTix.Server.Configuration.Lib.Util.Upgrade
{
    public class SvoUpgrade
    {
        /// <summary>
        /// Accumulates one translated correction line per selector that CorrectSelectorIfNeeded had
        /// to fix, and stays empty when none was fixed.
        /// </summary>
        public string Message { get; private set; }
        public string XmlContent { get; private set; }
        /// <summary>
        /// True when any upgrade step modified the tree; XmlContent is then the re-serialized
        /// model, otherwise the input string.
        /// </summary>
        public bool Changed { get; private set; }

        private SvoUpgrade()
        {
        }

        /// <summary>
        /// Package id 0 is passed only so that a load failure can be logged, and that exception is
        /// not caught here. Null or empty XML loads as an empty model, so nothing changes and
        /// XmlContent keeps the input.
        /// </summary>
        public static SvoUpgrade LoadAndCorrectPackageSvo(string xml)
        {
            var model = new SvoUpgrade();
            model.Message = string.Empty;
            var entireSvo = DynamicConfigurationModel.LoadFromXmlString(0, xml);

            foreach (var wstd in entireSvo.Nodes)
            {
                // Only container items of each node are walked; editors lying directly in a node's
                // item list are neither converted nor corrected.
                foreach (var panel in wstd.Items.OfType<DesignWithChildren>().ToList())
                {
                    model.Changed |= model.TravelThroughTree(panel);
                }
            }

            // Returning the input when nothing changed means unchanged documents are never
            // round-tripped through the serializer.
            if (model.Changed)
                model.XmlContent = XmlSerializerCache.Serialize<DynamicConfigurationModel>(entireSvo, null);
            else
                model.XmlContent = xml;

            return model;
        }

        private bool TravelThroughTree(DesignWithChildren panel)
        {
            // CorrectSelectorIfNeeded runs after the replacements, so it also sees the selectors
            // they inserted. The recursion below reads the child list after all replacements at
            // this level.
            bool changeMadeHere = SearchAndReplaceInCells(panel);
            changeMadeHere |= SearchAndReplaceComboBoxes(panel);
            changeMadeHere |= SearchAndReplaceRadioBoxes(panel);

            changeMadeHere |= SearchAndReplaceKeyValuePanels(panel);
            changeMadeHere |= CorrectSelectorIfNeeded(panel);

            // Depth-first: each container's own items are upgraded before those of its nested
            // containers.
            foreach (var design in panel.Items.OfType<DesignWithChildren>().ToList())
            {
                changeMadeHere |= TravelThroughTree(design);
            }

            return changeMadeHere;
        }

        private bool SearchAndReplaceInCells(DesignWithChildren panel)
        {
            // Only Table panels hold cells; any other container returns false here.
            var table = panel as Table;
            bool changeMade = false;
            if (table != null)
            {
                foreach (var cell in table.Items.OfType<Cell>().ToList())
                {
                    // A cell without a sub-editor gets one built from its editor index, with the
                    // target and the secure flag copied from the cell.
                    if (cell.SubEditor == null)
                    {
                        var subEditor = GenerateSubEditorForTable(cell.GlobalName, cell.PackageId, cell.GlobalDefaultValue, cell.EditorIndex);
                        subEditor.TargetString = cell.GlobalTarget;
                        subEditor.IsSecure = cell.IsSecure;
                        if (cell.EditorIndex == 7)
                        {
                            // StringSelectorEditor vorher -> ein StringEditor nachher, darum ändert sich der EditorIndex
                            cell.EditorIndex = 9;
                        }
                        cell.SubEditor = subEditor;
                        changeMade = true;
                    }
                    else
                    {
                        // Legacy panel sub-editors are swapped: a combo box becomes a string
                        // selector with index 9, and a radio panel becomes an int selector with
                        // index 10. The target is overwritten with the cell's GlobalTarget,
                        // replacing the panel target set by the Make methods. After a combo swap,
                        // SubEditor is no longer a RadioButtonPanel, so at most one conversion
                        // happens per cell.
                        var combobox = cell.SubEditor as ComboBoxPanel;
                        if (combobox != null)
                        {
                            var stringSelectorEditor = MakeStringSelectorFromComboBox(combobox);
                            stringSelectorEditor.TargetString = cell.GlobalTarget;

                            // StringSelectorEditor vorher -> ein StringEditor nachher, darum ändert sich der EditorIndex
                            cell.EditorIndex = 9;
                            cell.SubEditor = stringSelectorEditor;

                            changeMade = true;
                        }

                        var radiobox = cell.SubEditor as RadioButtonPanel;
                        if (radiobox != null)
                        {
                            var intSelectorEditor = MakeIntSelectorFromRadioButtonPanel(radiobox);
                            intSelectorEditor.TargetString = cell.GlobalTarget;

                            cell.EditorIndex = 10;
                            cell.SubEditor = intSelectorEditor;

                            changeMade = true;
                        }
                    }
                }
            }

            return changeMade;
        }

        private bool SearchAndReplaceComboBoxes(DesignWithChildren panel)
        {
            // The snapshot is needed because the loop removes and inserts items in panel.Items.
            // RemoveAt followed by Insert at the same index puts the replacement in the legacy
            // panel's position.
            var comboboxes = panel.Items.OfType<ComboBoxPanel>().ToList();
            bool changeMade = false;
            foreach (var combobox in comboboxes)
            {
                var selectors = MakeStringSelectorFromComboBox(combobox);
                var index = panel.Items.IndexOf(combobox);
                panel.Items.RemoveAt(index);
                panel.Items.Insert(index, selectors);

                changeMade = true;
            }

            return changeMade;
        }

        /// <summary>
        /// An item is selected when its DefaultValue equals the combo box's DefaultValue, and the
        /// item's DefaultValue serves as both value and display text. Example: items "A" and "B"
        /// with default "B" select "B"; with default "Z" nothing matches, so "A" is selected
        /// instead.
        /// </summary>
        private StringSelectorEditor MakeStringSelectorFromComboBox(ComboBoxPanel combobox)
        {
            var resultEditor = new StringSelectorEditor();
            var items = combobox.Items.OfType<ComboBoxItem>().ToList();
            var selectorItems = new List<StringItem>();
            foreach (var item in items)
            {
                var isSelected = item.DefaultValue == combobox.DefaultValue;
                selectorItems.Add(new StringItem { Value = item.DefaultValue, IsSelected = isSelected, DisplayName = new MultiLangString(item.DefaultValue, false) });
            }
            if (!selectorItems.Any(n => n.IsSelected))
            {
                selectorItems.First().IsSelected = true;
            }

            resultEditor.SelectionItems = new List<SelectorItemAdapter<string>>(selectorItems);

            resultEditor.PanelType = SingleValueSelectorPanelType.ComboBox;
            resultEditor.TargetString = combobox.GlobalTarget;
            resultEditor.DisplayName = (MultiLangString)combobox.PanelText?.Clone();
            resultEditor.BrickName = combobox.BrickName;
            // The brick tooltip takes precedence; the panel tooltip is used only when BrickTooltip
            // is null.
            resultEditor.MultiToolTip = combobox.BrickTooltip != null ? (MultiLangString)combobox.BrickTooltip?.Clone() : (MultiLangString)combobox.MultiToolTip?.Clone();
            resultEditor.IsSecure = combobox.IsSecure;

            return resultEditor;
        }

        private bool SearchAndReplaceRadioBoxes(DesignWithChildren panel)
        {
            bool changeMade = false;
            foreach (var radiobox in panel.Items.OfType<RadioButtonPanel>().ToList())
            {
                var selectors = MakeIntSelectorFromRadioButtonPanel(radiobox);
                var index = panel.Items.IndexOf(radiobox);
                panel.Items.RemoveAt(index);
                panel.Items.Insert(index, selectors);
                changeMade = true;
            }

            return changeMade;
        }

        /// <summary>
        /// Values are positions counted from 1, and the selection comes from each button's own
        /// IsSelected. Example: three buttons with none selected give values 1, 2 and 3, with value
        /// 1 selected.
        /// </summary>
        private IntSelectorEditor MakeIntSelectorFromRadioButtonPanel(RadioButtonPanel radiobox)
        {
            var selectorEditor = new IntSelectorEditor();
            var items = radiobox.Items.OfType<RadioButton>().ToList();
            var selectorItems = new List<IntItem>();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var isSelected = item.IsSelected;
                var value = i + 1; // der Index ist nun von 1 bis XX, da 0 nicht existieren darf ... aber das der Index bleiben muss.
                selectorItems.Add(new IntItem { Value = value, IsSelected = isSelected, DisplayName = item.DisplayName });
            }
            if (!selectorItems.Any(n => n.IsSelected))
            {
                selectorItems.First().IsSelected = true;
            }

            selectorEditor.SelectionItems = new List<SelectorItemAdapter<int>>(selectorItems);

            selectorEditor.PanelType = SingleValueSelectorPanelType.RadioButtonBox;
            selectorEditor.TargetString = radiobox.GlobalTarget;
            selectorEditor.DisplayName = (MultiLangString)radiobox.PanelText?.Clone();
            selectorEditor.BrickName = radiobox.BrickName;
            selectorEditor.MultiToolTip = radiobox.BrickTooltip != null ? (MultiLangString)radiobox.BrickTooltip?.Clone() : (MultiLangString)radiobox.MultiToolTip?.Clone();
            selectorEditor.IsSecure = radiobox.IsSecure;

            return selectorEditor;
        }

        /// <summary>
        /// Fixes selectors already present at this level; this matters mainly for ones loaded from
        /// the XML, since the converters above never return a selector without a selected item. The
        /// first item becomes selected, and a translated notice naming the editor is added to
        /// Message.
        /// </summary>
        private bool CorrectSelectorIfNeeded(DesignWithChildren panel)
        {
            var podRadioboxes = panel.Items.OfType<IntSelectorEditor>().ToList();
            var stringEditors = panel.Items.OfType<StringSelectorEditor>().ToList();
            var changeMade = false;
            foreach (var radiobox in podRadioboxes)
            {
                if (!radiobox.SelectionItems.Any(n => n.IsSelected))
                {
                    radiobox.SelectionItems.First().IsSelected = true;
                    Message += LangHelper.T("9859#Der Editor {0} wurde korrigiert, bitte prüfen sie den gesetzten Wert.", radiobox.DisplayName) + System.Environment.NewLine;
                    changeMade = true;
                }
            }

            foreach (var editor in stringEditors)
            {
                if (!editor.SelectionItems.Any(n => n.IsSelected))
                {
                    editor.SelectionItems.First().IsSelected = true;
                    Message += LangHelper.T("9859#Der Editor {0} wurde korrigiert, bitte prüfen sie den gesetzten Wert.", editor.DisplayName) + System.Environment.NewLine;
                    changeMade = true;
                }
            }

            return changeMade;
        }

        private bool SearchAndReplaceKeyValuePanels(DesignWithChildren panel)
        {
            bool changeMade = false;
            foreach (var keyValuePanel in panel.Items.OfType<KeyValuePanel>().ToList())
            {
                var keyValueEditors = MakeKeyValuePairListEditorFromKeyValuePanel(keyValuePanel);
                var index = panel.Items.IndexOf(keyValuePanel);
                panel.Items.RemoveAt(index);
                panel.Items.Insert(index, keyValueEditors);
                changeMade = true;
            }

            return changeMade;
        }

        /// <summary>
        /// Delegates to the panel's own GetDummyEditor. The cast requires that editor to be a
        /// KeyValuePairListEditor, otherwise an InvalidCastException leaves the upgrade.
        /// </summary>
        private static KeyValuePairListEditor MakeKeyValuePairListEditorFromKeyValuePanel(KeyValuePanel keyvaluepanel)
        {
            var dummy = keyvaluepanel.GetDummyEditor();
            return (KeyValuePairListEditor) dummy;
        }

        /// <summary>
        /// Maps editor indexes 0 to 9 onto new editor types, except index 7, which rebuilds a
        /// StringSelectorEditor from the default value string; any other index throws. Every result
        /// gets the package id, a cloned display name built from globalName, and the default value,
        /// with null or empty turned into an empty string.
        /// </summary>
        private static Editor GenerateSubEditorForTable(MultiLangString globalName, int packageId, string defaultValue, int editorNumber)
        {
            MultiLangString name = new MultiLangString(globalName, false);
            Editor result = null;
            var defaultString = defaultValue;
            switch (editorNumber)
            {
                case 0:
                    result = new BoolEditor();
                    break;
                case 1:
                    result = new ColorEditor();
                    break;
                case 2:
                    result = new DateEditor();
                    break;
                case 3:
                    result = new IntEditor();
                    break;
                case 4:
                    result = new NumberEditor();
                    break;
                case 5:
                    result = new TermsEditor();
                    break;
                case 6:
                    result = new TextEditor();
                    break;
                case 7:
                    result = StringSelectorEditor.RemakeFromString(defaultString);
                    break;
                case 8:
                    result = new TransNumberEditor();
                    break;
                case 9:
                    result = new FidSelectorEditor();
                    break;
            }
            if (result != null)
            {
                result.PackageId = packageId;
                result.DisplayName = (MultiLangString) name?.Clone();
                if (!string.IsNullOrEmpty(defaultString))
                {
                    result.DefaultValue = defaultValue;    
                }
                else
                {
                    result.DefaultValue = "";
                }
                
            }
            if (result == null)
                throw new System.Exception("jemand hat heimlich einen neuen Editor definiert!");

            return result;
        }
    }
}
