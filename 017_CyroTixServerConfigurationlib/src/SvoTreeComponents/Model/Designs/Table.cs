using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs;
using CyroTix.Framework.Session;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
    /// <summary>
    /// Table layout whose cells become editors, one per source row, each writing to that row's data
    /// target.
    /// </summary>
    [Serializable]
    public sealed class Table : DesignWithChildren
    {
        private string? _toolTip;
        private MultiLangString? _multiToolTip;
        private int _firePropertyChanged;
        private SelectedListItem? _selectedListItem;

        /// <summary>
        /// Gets or sets the tool tip.
        /// </summary>
        /// <value>The tool tip.</value>
        public string? ToolTip
        {
            get => _toolTip;
            set => _toolTip = value;
        }

        /// <summary>
        /// Gets or sets the multi language tool tip.
        /// </summary>
        /// <value>The multi tool tip.</value>
        public MultiLangString? MultiToolTip
        {
            // When no multi-language tool tip is set, one is built on every read from the plain
            // tool tip; an empty plain tool tip yields null.
            get => _multiToolTip ?? (string.IsNullOrEmpty(_toolTip) ? null : new MultiLangString(_toolTip));
            set => _multiToolTip = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Table"/> is reacting on on property changed.
        /// </summary>
        /// <value><c>true</c> if on property changed handled; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool ReactToOnPropertyChanged { get; set; }

        /// <summary>
        /// Gets or sets the fire property changed value.
        /// </summary>
        /// <value>The fire property changed.</value>
        [XmlIgnore]
        public int FirePropertyChanged
        {
            get => _firePropertyChanged;
            set => _firePropertyChanged = value;
        }

        /// <summary>
        /// Gets or sets the selected list item. 
        /// </summary>
        /// <value>
        /// The selected list item.
        /// </value>
        public SelectedListItem? SelectedListItem
        {
            get => _selectedListItem;
            set => _selectedListItem = value;
        }

        /// <summary>
        /// Clones the table.
        /// </summary>
        /// <param name="setTargetStrings">if set to <c>true</c> [set target strings].</param>
        /// <returns></returns>
        public Table CloneTable(bool setTargetStrings)
        {
            // Cells are cloned first and added afterwards, so the new table holds only clones and
            // never the original cells.
            List<Cell> cellList = [];
            foreach (Cell cell in this.Items.OfType<Cell>())
            {
                var clone = cell.CloneCell(setTargetStrings);
                if (setTargetStrings)
                {
                    // The global target is copied only when target strings are requested;
                    // otherwise the clone keeps whatever CloneCell set.
                    clone.GlobalTarget = cell.GlobalTarget;
                }

                cellList.Add(clone);
            }

            // SelectedListItem and MultiToolTip are assigned by reference, so the clone shares
            // them with this table.
            var table = new Table
            {
                FirePropertyChanged = FirePropertyChanged,
                MultiToolTip        = MultiToolTip,
                ReactToOnPropertyChanged = ReactToOnPropertyChanged,
                SelectedListItem = SelectedListItem,
                ToolTip          = ToolTip
            };
            // Cleared so the clone holds only the cloned cells, whatever the constructor put in
            // Items.
            table.Items.Clear();
            foreach (var cell in cellList)
            {
                table.Items.Add(cell);
            }

            return table;
        }

        /// <summary>
        /// Sets the parentage.
        /// </summary>
        public override void SetParentage()
        {
            // The base runs first; then every cell is pointed at this table and takes its package
            // id, and nested designs are walked recursively.
            base.SetParentage();
            foreach (Cell cell in Items.OfType<Cell>())
            {
                cell.Parent    = this;
                cell.PackageId = PackageId;
                if (cell.SubEditor is DesignWithChildren subDesignWithChildren)
                {
                    subDesignWithChildren.SetParentage();
                }
            }
        }

        /// <summary>
        /// Gets the editors.
        /// </summary>
        /// <returns></returns>
        public override Editor[] GetEditors(int packageId)
        {
            /*
             * Ichilde eine Kopie aller bisher definierten Editoren auf Basis
             * der selected list items.
             */
            List<Editor> editors = [];
            foreach (Cell cell in this.Items.OfType<Cell>())
            {
                cell.PackageId = packageId;
                List<SourceItem> sourceItems = [];
                // Source rows are looked up only when the thread carries a security token; without
                // one the list holds just the extra row added below.
                if (SecurityToken.FromThread() != null)
                {
                    // SelectedListItem must be set here; a null value throws.
                    sourceItems = Sources.GetSourceItems(cell.SourcesEnum, this.SelectedListItem!.ObjCatTableNo,
                        this.SelectedListItem.TransTableNo, this.SelectedListItem.TableNo);
                }

                // An extra row with table number 0 is always appended, so every cell yields at
                // least one editor even with no source rows.
                sourceItems.Add(new SourceItem {TableNo = 0});

                foreach (SourceItem item in sourceItems)
                {
                    Editor editor;
                    if (cell.SubEditor is Editor editrSubEditor)
                    {
                        // A sub-editor is cloned as it is, so package id, display name and target
                        // are not overwritten for it, unlike a built editor.
                        editor = editrSubEditor.CloneEditor();
                    }
                    else
                    {
                        editor = Cell.MakeCellEditor(cell, cell.EditorIndex, cell.GlobalDefaultValue);
                        editor.PackageId = packageId;
                        editor.DisplayName = item.Name;
                        editor.TargetString = cell.GlobalTarget;
                        editor.DefaultValue = cell.GlobalDefaultValue;
                        editor.MultiToolTip = this.MultiToolTip;
                        editor.IsBrickInVisible = cell.IsBrickInVisible;
                        editor.IsSecure = cell.IsSecure;
                        editor.BrickInternName = cell.BrickInternName;
                    }

                    if (editor != null)
                    {
                        //Ich bilde eine Kopie des Editors mit der target.string auf die passende zeile der Tabelle
                        editor.DbTargetString = MakeTableTargetString(cell.GlobalTarget, item.TableNo.ToString(), packageId);
                        // Every editor gets its own clone of the argument definition, so changing
                        // one editor's arguments leaves the others alone.
                        editor.Arguments = [(this.SelectedListItem!.Argument.Clone() as EditorArgumentDefinition)!];
                        //Ich bilde eine Liste mit diesen Editoren.
                        editors.Add(editor);
                    }
                }
            }

            return editors.ToArray();
        }

        /// <summary>
        /// Gets the editors for brick definition.
        /// </summary>
        /// <returns></returns>
        public override SvoBrickInfo[] GetEditorsForBrickDefinition()
        {
            List<SvoBrickInfo> editors = [];
            foreach (Cell cell in this.Items.OfType<Cell>())
            {
                // Cells whose sub-editor is flagged NoBrick are skipped; cells without a
                // sub-editor editor always produce a brick.
                if (!((cell.SubEditor as Editor)?.NoBrick ?? false))
                {
                    SvoBrickInfo editor = new SvoBrickInfo
                    {
                        Arguments = [(this.SelectedListItem!.Argument.Clone() as EditorArgumentDefinition)!],
                        DisplayName       = cell.GlobalName ?? cell.BrickTooltip ?? new MultiLangString("NoName"),
                        MultiToolTip      = cell.BrickTooltip,
                        TargetString      = cell.GlobalTarget,
                        BrickName         = cell.BrickName,
                        IsBrickInVisible  = cell.IsBrickInVisible,
                        BrickInternName   = cell.BrickInternName,
                        ReturnType        = cell.ReturnType,
                        IsServerOnly      = cell.IsSecure
                    };
                    // The category is added only when the sub-editor has a non-empty one;
                    // otherwise the list stays empty.
                    if (cell.SubEditor is Editor subEditor && !string.IsNullOrEmpty(subEditor.BrickCategory))
                    {
                        editor.CategoryStringList.Add((cell.SubEditor as Editor)!.BrickCategory);
                    }

                    editors.Add(editor);
                }
            }

            return editors.ToArray();
        }

        /// <summary>
        /// Gets the simple editor collection.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <returns></returns>
        public override Editor[] GetSimpleEditorCollection(int packageId)
        {
            List<Editor> editors = [];
            // Unlike GetEditors this changes and returns the cells' own sub-editors rather than
            // copies, and cells without one are left out.
            foreach (Cell cell in this.Items.OfType<Cell>())
            {
                if (cell.SubEditor is Editor cellEditor)
                {
                    cellEditor.PackageId = packageId;
                    cellEditor.Arguments =
                    [
                        (this.SelectedListItem!.Argument.Clone() as EditorArgumentDefinition)!
                    ];
                    cellEditor.DisplayName = cell.GlobalName ?? cell.BrickTooltip ?? new MultiLangString("NoName");
                    // An empty multi-language string replaces a missing tool tip, so it is never
                    // null here.
                    cellEditor.MultiToolTip = cell.BrickTooltip ?? new MultiLangString();
                    cellEditor.TargetString = cell.GlobalTarget;
                    cellEditor.BrickName = cell.BrickName;
                    cellEditor.IsBrickInVisible = cell.IsBrickInVisible;
                    cellEditor.BrickInternName = cell.BrickInternName;
                    cellEditor.IsSecure = cell.IsSecure;
                    editors.Add(cellEditor);
                }
            }

            return editors.ToArray();
        }

        /// <summary>
        /// Gets the icon image string.
        /// </summary>
        /// <value>
        /// The icon image string.
        /// </value>
        public override string IconImageString => @"\res\svo_table";

        /// <summary>
        /// Gets a value indicating whether this instance has header or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has header; otherwise, <c>false</c>.
        /// </value>
        public override bool HasHeader => false;

        /// <summary>
        /// Builds the table target string.
        /// </summary>
        /// <param name="targetString">The target string.</param>
        /// <param name="number">The number.</param>
        /// <param name="packageId">The package id.</param>
        /// <returns></returns>
        public static string MakeTableTargetString(string targetString, string number, int packageId)
        {
            // When the target has "#" followed by digits and a later ".", the digits are swapped
            // for the row number: "a#12.b" with "5" gives "a5.b". A "#" without that pattern
            // leaves the target unchanged.
            string target = targetString;
            if (targetString.Contains("#"))
            {
                int number1 = targetString.IndexOf('#');
                int dot = targetString.IndexOf('.', number1 + 1);
                if (dot > number1 && int.TryParse(targetString.Substring(number1 + 1, dot - number1 - 1), out _))
                {
                    target = targetString.Substring(0, number1) + number + targetString.Substring(dot);
                }
            }
            else
            {
                // Without "#", the package id and row are wrapped around the target: package 7,
                // "Foo", "3" gives "7/Foo3.Value".
                target = $"{packageId}/{targetString}{number}.Value";
            }

            return target;
        }
    }
}
