/*
 * Describes one brick built from an Editor. MakeBrickInfo copies a fixed set of the editor's
 * properties, or returns null when the editor is marked NoBrick. The rest of the class is plain
 * property storage, plus two setters that normalize values. The brick's category is kept in
 * CategoryStringList instead of in BrickCategory.
 */
using System;
using System.Collections.Generic;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities
{
    public class SvoBrickInfo
    {
        private string? _defaultValueString;
        private MultiLangString? _displayName;
        private string? _targetString;
        private MultiLangString? _multiToolTip;
        private string? _brickName;
        private string? _brickInternName;
        private string? _brickCategory;
        private bool _isBrickInVisible;
        private List<EditorArgumentDefinition>? _arguments;

        /// <summary>
        /// The editor's BrickCategory goes only into CategoryStringList, so the BrickCategory
        /// property stays null here. Arguments, DefaultValueString and IsServerOnly are not copied
        /// and keep their defaults.
        /// </summary>
        public static SvoBrickInfo? MakeBrickInfo(Editor editor)
        {
            if (editor.NoBrick)
            {
                return null;
            }

            return new SvoBrickInfo
            {
                DisplayName = editor.DisplayName,
                TargetString = editor.TargetString,
                BrickName = editor.BrickName,
                BrickInternName = editor.BrickInternName,
                IsBrickInVisible = editor.IsBrickInVisible,
                MultiToolTip = editor.MultiToolTip,
                ReturnType = editor.ReturnType,
                CategoryStringList = [editor.BrickCategory]
            };
        }

        public virtual List<EditorArgumentDefinition>? Arguments
        {
            get => _arguments;
            set => _arguments = value;
        }

        public MultiLangString? DisplayName
        {
            // Creates and keeps an empty MultiLangString on first read, so the getter returns an
            // object even after null has been assigned.
            get => _displayName ?? (_displayName = new MultiLangString());
            set => _displayName = value;
        }

        public string? TargetString
        {
            get => _targetString;
            // Stores null as an empty string, so the property does not read back null after a set.
            set => _targetString = value ?? "";
        }

        public string? DefaultValueString
        {
            get => _defaultValueString;
            set => _defaultValueString = value;
        }

        /// <summary>
        /// This is null until a value is assigned, for example by MakeBrickInfo.
        /// </summary>
        public Type ReturnType { get; set; } = null!;

        public MultiLangString? MultiToolTip
        {
            get => _multiToolTip;
            set => _multiToolTip = value;
        }

        public bool IsServerOnly { get; set; }

        public string? BrickName
        {
            get => _brickName;
            set => _brickName = value;
        }

        public string? BrickInternName
        {
            get => _brickInternName;
            set => _brickInternName = value;
        }

        public string? BrickCategory
        {
            get => _brickCategory;
            set => _brickCategory = value;
        }

        public bool IsBrickInVisible
        {
            get => _isBrickInVisible;
            set => _isBrickInVisible = value;
        }

        /// <summary>
        /// The setter is private, so only this class can replace the list, as MakeBrickInfo does.
        /// Other callers can only change the existing list's contents.
        /// </summary>
        public List<string> CategoryStringList { get; private set; } = [];
    }
}
