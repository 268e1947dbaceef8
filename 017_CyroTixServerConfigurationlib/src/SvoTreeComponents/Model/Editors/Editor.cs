/*
 * Provides the common base for configuration editors: each editor describes one value, its display
 * texts, its brick metadata and where that value is stored. GetValue is the main read path. It
 * looks the raw string up by DbTargetString, then by TargetString, and only if both are missing
 * asks the subclass's ReadDefaultValue. A string it finds is turned into a typed value by the
 * subclass's ConverterFromValueType. CloneEditor creates a fresh instance of the runtime type and
 * copies the descriptive properties but not the storage target, while CheckForError validates the
 * brick name and display name and records the outcome in IsError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public abstract class Editor : Design
    {

        private string _defaultValue;
        private MultiLangString _displayName;
        /// <summary>
        /// Assigned only through TargetString, which replaces null with an empty string.
        /// </summary>
        private string _targetString;
        private string _toolTip;
        /// <summary>
        /// Built lazily from _toolTip the first time MultiToolTip is read while this is null.
        /// </summary>
        private MultiLangString _multiToolTip;
        private string _brickName;
        private string _brickInternName;
        private bool _isBrickInVisible;
        private bool _isSecure;
        private bool _noBrick;
        /// <summary>
        /// When empty, DbTargetString falls back to a path made of PackageId and TargetString.
        /// </summary>
        private string _dbTargetString;
        private string _brickCategory;
        private List<EditorArgumentDefinition> _arguments;

        /// <summary>
        /// A valid brick name starts with a letter and has at least four characters, all letters,
        /// digits or underscores after the first; for example "Abcd" and "my_brick" match, while
        /// "Ab1" is too short and "1abc" starts with a digit.
        /// </summary>
        private static readonly Regex BricknameRegEx =
            new Regex(@"^[A-Za-z]+[A-Za-z0-9_]{3,150}$", RegexOptions.Compiled);
        
        public abstract EditorValueTypes ValueType { get; }
        public abstract Type ReturnType { get; }

        public abstract IConfigConverter ConverterFromValueType { get; }

        /// <summary>
        /// Supplies the value GetValue returns when nothing is stored under DbTargetString or
        /// TargetString; any exception thrown from it there becomes a null result.
        /// </summary>
        public abstract object ReadDefaultValue(int packageId, LHLangs lang, string installId);

        /// <summary>
        /// Creates a copy, do not supply same memory address, but creates a deep copy of the value.
        /// </summary>
        /// <param name="objectToCopy"></param>
        /// <returns></returns>
        public abstract object MakeValueCopyForUse(object objectToCopy);

        /// <summary>
        /// Gives each new editor its own storage target, a fresh GUID followed by ".Value", so two
        /// default-constructed editors do not share a stored value.
        /// </summary>
        protected Editor()
        {
            TargetString = Guid.NewGuid() + ".Value";
        }

        /// <summary>
        /// The properties are assigned through their setters, so the display name and multilingual
        /// tooltip are stored as new objects and a null target becomes an empty string; when
        /// multiToolTip is null, a later read of MultiToolTip builds it from the plain tooltip.
        /// </summary>
        protected Editor(MultiLangString displayName, string[] argumentName, Type[] argumentTypes, Design parent,
            string target, string tooltip, MultiLangString multiToolTip, string brickName, bool isBrickVisible, bool isSecure, string defaultValue)
        {
            
            Parent = parent;
            DisplayName = displayName;
            DefaultValue = defaultValue;
            TargetString = target;
            ToolTip = tooltip;
            MultiToolTip = multiToolTip;
            BrickName = brickName;
            IsBrickInVisible = isBrickVisible;
            IsSecure = isSecure;
        }

        private bool _isError;

        /// <summary>
        /// Runtime state written by CheckForError; it is not written to XML.
        /// </summary>
        [XmlIgnore]
        public bool IsError
        {
            get { return _isError; }
            set { _isError = value; }
        }

        [XmlIgnore]
        public virtual List<EditorArgumentDefinition> Arguments
        {
            get { return _arguments; }
            set { _arguments = value; }
        }

        /// <summary>
        /// Bietet eine Deep-Clone Methode an.
        /// </summary>
        /// <returns>Gibt einen neuen Editor des gleichen Typens zurück. Korrekt gecloned.</returns>
        public virtual Editor CloneEditor()
        {
            // Activator.CreateInstance needs a public parameterless constructor on the concrete
            // editor type, and that constructor runs before the copying below.
            var b = Activator.CreateInstance(this.GetType()) as Editor;
            // Each argument definition is cloned on its own so the copy and the original do not
            // share them; a null list stays null.
            b.Arguments = Arguments?.Select(n => n.Clone() as EditorArgumentDefinition).ToList();
            b.DefaultValue = DefaultValue;
            b.DisplayName = DisplayName;
            b.Parent = Parent;
            // The clone gets an empty storage target, so it is not tied to the original's stored
            // value until a new target is assigned.
            b.TargetString = "";
            // The field is copied directly because the ToolTip getter returns null; NoBrick,
            // BrickCategory and the database target are not copied.
            b._toolTip = _toolTip;
            b.MultiToolTip = MultiToolTip;
            b.BrickName = BrickName;
            b.BrickInternName = BrickInternName;
            b.IsBrickInVisible = IsBrickInVisible;
            b.IsSecure = IsSecure;
            return b;
        }

        public MultiLangString DisplayName
        {
            get
            {
                if (_displayName == null)
                { 
                    _displayName = new MultiLangString();
                }
                return _displayName;
            }
            // Stores a new MultiLangString built from the given one and copies LangDbEntry onto it
            // explicitly, so the field never holds the caller's instance; null clears the field
            // and the getter then recreates an empty one.
            set { if (value != null) { var tmp = value.LangDbEntry; _displayName = new MultiLangString(value, false); _displayName.LangDbEntry = tmp; } else _displayName = null;  }
        }

        /// <summary>
        /// Unlike the DisplayName setter, this keeps the given instance itself, with no copy and no
        /// separate carry-over of LangDbEntry.
        /// </summary>
        public void OverrideDisplayName(MultiLangString newName)
        {
            _displayName = newName;
        }

        public string TargetString
        {
            get
            {
                return _targetString;
            }
            set
            {
                _targetString = value == null ? "" : value;
            }
        }

        [XmlIgnore]
        public string DbTargetString
        {
            get
            {
                // Example: with PackageId 12, TargetString "a.Value" and no explicit value, this
                // yields "12/a.Value".
                if (string.IsNullOrEmpty(_dbTargetString))
                {
                    return PackageId + "/" + TargetString;
                }
                return _dbTargetString; 
            }
            set { _dbTargetString = value; } 
        }

        public virtual String DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        public MultiLangString MultiToolTip
        {
            get
            {
                if (_multiToolTip == null)
                {
                    // The plain tooltip is wrapped only when this is read while the field is null;
                    // setting ToolTip afterwards does not change the result until MultiToolTip is
                    // set to null again.
                    _multiToolTip = string.IsNullOrEmpty(_toolTip) ? new MultiLangString() : new MultiLangString(_toolTip, false);
                }
                return _multiToolTip;
            }
            set { if (value != null) { var tmp = value.LangDbEntry; _multiToolTip = new MultiLangString(value, false); _multiToolTip.LangDbEntry = tmp; } else _multiToolTip = null; }
        }

        public string ToolTip
        {
            // Reads always give null; written values only serve the MultiToolTip fallback and are
            // copied field-wise by CloneEditor.
            get { return null; }
            set { _toolTip = value; }
        }

        public string BrickName
        {
            get { return _brickName; }
            set { _brickName = value; }
        }

        public string BrickCategory
        {
            get { return _brickCategory; }
            set { _brickCategory = value; }
        }

        /// <summary>
        /// Ist der eigentliche Bricket-Name, falls der angezeigte Name übersetzbar ist.
        /// </summary>
        public string BrickInternName
        {
            get { return _brickInternName; }
            set { _brickInternName = value; }
        }

        /// <summary>
        /// Information, ob der Brick sichtbar ist.
        /// </summary>
        public bool IsBrickInVisible
        {
            get { return _isBrickInVisible; }
            set { _isBrickInVisible = value; }
        }

        /// <summary>
        /// Information, ob der Value eines Editors versteckt werden soll.
        /// </summary>
        public bool IsSecure
        {
            get { return _isSecure; }
            set { _isSecure = value; }
        }

        /// <summary>
        /// Information, ob der Editor ohne Ansicht, d.h. ohne Brick sein soll.
        /// </summary>
        public bool NoBrick
        {
            get { return _noBrick; }
            set { _noBrick = value; }
        }
        
        public override String ToString()
        {
            if (DisplayName != null)
            {
                // Concatenating with an empty string yields the MultiLangString's string form.
                return DisplayName + "";
            }
            return "";
        }

        public virtual void InitWithDefault()
        {
            DefaultValue = null;
        }

        
        public virtual object GetValue(string installId, LHLangs lang)
        {
            // The stored string is looked up first under DbTargetString, which itself falls back
            // to PackageId/TargetString when no database target is set.
            var valueFromDbRaw = SvoAccessManager.Instance(installId).GetSvoStringFromCollection(DbTargetString, lang);

            //Falls es (noch) keine Datenbankeinträge gibt, verwenden wir zum Auslesen der Werte den TargetString
            if (valueFromDbRaw == null)
            {
                valueFromDbRaw = SvoAccessManager.Instance(installId).GetSvoStringFromCollection(TargetString, lang);
            }

            if (valueFromDbRaw == null)
            {
                // Failures in the subclass default are swallowed so a broken default yields null;
                // exceptions from the converter call below are not caught.
                try
                {
                    return ReadDefaultValue(PackageId, lang, installId);

                }
                catch (Exception)
                {
                    return null;
                }
            }
            return this.ConverterFromValueType.ValueFromPersistor(valueFromDbRaw, PackageId, lang, installId);
        }

        /// <summary>
        /// Dies ist ein Platzhalter. Bei Bedarf muss in den sublasses die Methode überschrieben werden. Um festzustellen, 
        /// ob die Methode überschrieben worden ist, reicht es aus auf "null" zu prüfen.
        /// </summary>
        /// <param name="installId"></param>
        /// <param name="newLang"></param>
        /// <returns></returns>
        public virtual string TranslateToNewLanguage(string installId, LHLangs newLang)
        {
            return null;
        }


        public virtual bool CheckForError()
        {
            // The editor is in error when its brick name is missing or fails BricknameRegEx, or
            // when its display name renders as an empty string; for example BrickName "ab" is an
            // error because it is shorter than four characters.
            if (string.IsNullOrEmpty(BrickName) || !BricknameRegEx.IsMatch(BrickName) ||
                string.IsNullOrEmpty(DisplayName + ""))
            {
                IsError = true;
            }
            else
            {
                IsError = false;
            }
            // The result is both kept in IsError and returned.
            return IsError;
        }
    }
}
