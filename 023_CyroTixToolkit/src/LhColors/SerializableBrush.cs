/*
 * Holds a brush as an image key and an XML string, plus a display label, for XML serialization.
 * ToString shows the first non-null of ImageKey and Label, or a translated default text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.Toolkit.LhColors
{
    [Serializable]
    public class SerializableBrush
    {
        public string Label { get; set; }

        [XmlIgnore]
        private string _brush;
        
        [XmlIgnore]
        private string _imageKey;

        /// <summary>
        /// XmlSerializer writes these two properties under the element names BrushKey and BrushXml,
        /// not under their property names.
        /// </summary>
        [XmlElement("BrushKey")]
        public string ImageKey
        {
            get => _imageKey; 
            set => _imageKey = value;
        }
        
        [XmlElement("BrushXml")]
        public string BrushXml { get => _brush;
            set => _brush = value;
        }

        public SerializableBrush()
        {
        }

        public SerializableBrush(string imageKey)
        {
            _imageKey = imageKey;
        }

        public override string ToString()
        {
            // A null ImageKey and a null Label fall back to the LangHelper.T lookup; an empty
            // string is returned as it is.
            return ImageKey ?? Label ?? LangHelper.T("2325#<Hintergrund>");
        }
    }
}
