using System;
using System.Xml.Serialization;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
    /// <summary>
    /// Base of every element in the Svo tree (nodes, pages, panels, cells and editors). The derived
    /// types are listed for the XML serializer, since the tree is stored as XML with lists of Design.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Node)), XmlInclude(typeof(Page)), XmlInclude(typeof(Table)), XmlInclude(typeof(Cell)),
     XmlInclude(typeof(RadioButtonPanel)), XmlInclude(typeof(RadioButton)), XmlInclude(typeof(KeyValuePanel)),
     XmlInclude(typeof(ComboBoxPanel)), XmlInclude(typeof(BoolEditor)), XmlInclude(typeof(ColorEditor)),
     XmlInclude(typeof(ComboBoxDummyEditor)), XmlInclude(typeof(ComboBoxItem)), XmlInclude(typeof(DateEditor)),
     XmlInclude(typeof(FidSelectorEditor)), XmlInclude(typeof(IntEditor)), XmlInclude(typeof(IntListEditor)),
     XmlInclude(typeof(IntSelectorEditor)), XmlInclude(typeof(KeyValuePair)), XmlInclude(typeof(KeyValuePairListEditor)),
     XmlInclude(typeof(NumberEditor)), XmlInclude(typeof(StringSelectorEditor)), XmlInclude(typeof(TextEditor)),
     XmlInclude(typeof(TermsEditor)), XmlInclude(typeof(TransNumberEditor))]
    public abstract class Design
    {
        /// <summary>
        /// The element holding this one; not serialized, the XML nesting already gives it and
        /// SetParentage restores it.
        /// </summary>
        [XmlIgnore]
        public Design Parent { get; set; }

        /// <summary>
        /// Package the element belongs to; set again from the tree after loading.
        /// </summary>
        [XmlIgnore]
        public int PackageId { get; set; }

        /// <summary>
        /// Name of the icon shown for the element in the tree; empty for none.
        /// </summary>
        [XmlIgnore]
        public abstract string IconImageString { get; }

        /// <summary>
        /// Whether the element is shown with a header.
        /// </summary>
        [XmlIgnore]
        public abstract bool HasHeader { get; }
    }
}
