/*
 * Models one choice inside a ComboBoxPanel. Each item keeps its own DefaultValue text, and a
 * selected item writes that text into the parent panel's DefaultValue. Selecting an item pushes
 * its value, and so does changing the value of a selected item, so the panel holds the value last
 * pushed. Parent is cast to ComboBoxPanel, so these members expect Parent to be null or a
 * ComboBoxPanel; any other type throws InvalidCastException.
 */
using System;
using System.Linq;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.Server.Configuration.Lib.Converter;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class ComboBoxItem : Editor
    {

        public override CyroTix.Config.Editors.Editor.Model.Editors.EditorValueTypes ValueType
        {
            get { return EditorValueTypes.ComboBox; }
        }

        public override Type ReturnType
        {
            get { return typeof(string); }
        }

        public override IConfigConverter ConverterFromValueType
        {
            get { return new StringConverter(); }
        }

        /// <summary>
        /// Returns the text before the first ';'. A null DefaultValue gives an empty string.
        /// </summary>
        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            if (DefaultValue == null)
            {
                return string.Empty;
            }

            return DefaultValue.Split(';').FirstOrDefault();
        }

        /// <summary>
        /// Not XML-serialized, so a loaded item starts unselected and pushes nothing to the panel
        /// until IsSelected is set to true.
        /// </summary>
        private bool _isSelected;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // Setting false leaves the panel's DefaultValue as it was.
                if (value && Parent != null)
                {
                    ((ComboBoxPanel)Parent).DefaultValue = DefaultValue;
                }
            }
        }

        private string _defaultValue;

        public string GroupName
        {
            get
            {
                // Without a parent, the literal "error" is returned in place of a group name.
                return (Parent != null) ? ((ComboBoxPanel)Parent).GroupName : "error";
            }
        }

        public override string DefaultValue
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                _defaultValue = value;
                // Only a selected item mirrors its value to the panel, so editing an unselected
                // item leaves the panel's default alone.
                if (IsSelected && Parent != null)
                {
                    ((ComboBoxPanel)Parent).DefaultValue = DefaultValue;
                }
            }
        }

        public override string ToString()
        {
            return "ComboBoxItem: " + base.ToString();
        }

        /// <summary>
        /// The clone shares the same Parent but starts unselected and with an empty TargetString.
        /// Each argument definition is cloned, and a null Arguments list stays null. IsSelected is
        /// false when DefaultValue is assigned, so building the clone doesn't touch the panel.
        /// </summary>
        public override Editor CloneEditor()
        {
            var comboBoxClone = new ComboBoxItem
                {
                    Arguments = Arguments?.Select(n => n.Clone() as EditorArgumentDefinition).ToList(),
                    DefaultValue = DefaultValue,
                    DisplayName = DisplayName,
                    Parent = Parent,
                    TargetString = "",
                    MultiToolTip = MultiToolTip,
                    BrickName = BrickName,
                    IsBrickInVisible = IsBrickInVisible,
                    IsSecure = IsSecure
                };

            return comboBoxClone;
        }


        public override void InitWithDefault()
        {
            DefaultValue = "null";
        }

        public override string IconImageString { get { return "\\res\\svo_radio"; } }
        public override bool HasHeader { get { return false; } }

        public override object MakeValueCopyForUse(object objectToCopy)
        {
            return objectToCopy;
        }
    }
}
