using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View.Erb
{
    /// <summary>
    /// Named range of the entry (ERB) view; the name is unique within the view, ignoring case.
    /// </summary>
    [LanronoSerializable]
    public class ErbRange
    {
        [XmlAttribute]
        [DefaultValue((string) null)]
        public string Name { get; set; }

        public List<ErbField> Fields { get; set; }

        /// <summary>
        /// A null field list stays null in the copy.
        /// </summary>
        public ErbRange Copy()
        {
            var copy = new ErbRange { Name = Name };
            if (Fields != null)
            {
                copy.Fields = new List<ErbField>();
                foreach (var field in Fields)
                {
                    copy.Fields.Add(field.Copy());
                }
            }
            return copy;
        }
    }
}
