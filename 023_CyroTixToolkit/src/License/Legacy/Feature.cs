/*
 * Holds one feature as a FeatureEnum name, written as an XML attribute, with a copy method.
 */
using System;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.Toolkit.License.Legacy
{
    [LanronoSerializable]
    public class Feature
    {
        public Feature()
        {
        }

        public Feature(FeatureEnum name)
        {
            Name = name;
        }

        /// <summary>
        /// The text is parsed case-insensitively, and unrecognised text such as "abc" becomes
        /// FeatureEnum.UnsopprtedFeature.
        /// </summary>
        public Feature(string name)
        {
            FeatureEnum feature = FeatureEnum.UnsopprtedFeature;
            Name = Enum.TryParse(name, true, out feature) ? feature : FeatureEnum.UnsopprtedFeature;
        }

        [XmlAttribute("Name")]
        public FeatureEnum Name { get;  set; }

        public Feature Clone()
        {
            return new Feature(Name);
        }
    }
}
