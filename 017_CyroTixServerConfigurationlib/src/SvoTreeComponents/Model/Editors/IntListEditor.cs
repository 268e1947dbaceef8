/*
 * Defines an editor whose value is a list of integers, persisted through IntListConverter, with a
 * default parsed from a separated list held in DefaultValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class IntListEditor : Editor
    {
        public override EditorValueTypes ValueType => EditorValueTypes.IntList;

        /// <summary>
        /// Copies only part of the base properties: BrickInternName and IsSecure are not carried
        /// over, and the target is cleared as in the base clone.
        /// </summary>
        public override Editor CloneEditor()
        {
            var a = new IntListEditor();
            a.Arguments = Arguments?.Select(n => n.Clone() as EditorArgumentDefinition).ToList();
            a.DefaultValue = DefaultValue;
            a.DisplayName = DisplayName;
            a.Parent = Parent;
            a.TargetString = "";
            a.MultiToolTip = MultiToolTip;
            a.BrickName = BrickName;
            a.IsBrickInVisible = IsBrickInVisible;
            return a;
        }

        public override Type ReturnType => typeof(IList<int>);

        public override IConfigConverter ConverterFromValueType => new IntListConverter();

        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            if (String.IsNullOrEmpty(DefaultValue))
            {
                // An empty default gives an empty int array, not a List<int>.
                return new int[] { };
            }

            // Example: "1|2,,3" splits into 1, 2 and 3 with the empty entry dropped; if any piece
            // is not an integer, as in "1,x", Int32.Parse throws and the whole default becomes an
            // empty list rather than a partial one.
            try
            {
                // Bricket hatte nach menschlichen Fehlern unter Umständen "|" statt "," verwendet.
                return DefaultValue.Split(new[] { "|", "," }, StringSplitOptions.RemoveEmptyEntries).Select(Int32.Parse).ToList();
            }
            catch (Exception)
            {
                return new List<int>();
            }
        }

        public override String ToString()
        {
            return "IntListEditor: " + base.ToString();
        }

        public override void InitWithDefault()
        {
            // ReadDefaultValue turns this "0" into a one-element list holding 0.
            DefaultValue = "0";
        }

        public override String IconImageString => "\\res\\svo_popup";

        public override Boolean HasHeader => true;

        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            // Only a List<int> is copied, into a new list so changes do not reach the original;
            // any other argument, including null, gives null.
            var ils = objectToCopy as List<int>;
            if (ils == null)
            {
                return null;
            }
            return new List<int>(ils);
        }
    }
}
