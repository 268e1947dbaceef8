#region

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

#endregion

namespace CyroTix.DefLib.Core.Db
{
    [LanronoSerializable]
    public class FieldTags
    {
        /// <summary>
        /// Shared empty array, so a missing Tags list reads as empty and is never null.
        /// </summary>
        private static readonly FieldTag[] Empty = new FieldTag[] { };

        private FieldTag[] _tags;

        public int Count
        {
            get
            {
                var tags = _tags;
                // Counts only enabled tags, while Tags also holds disabled ones.
                return tags?.Count(x => x.IsEnabled) ?? 0;
            }
        }

        [XmlArrayItem(ElementName = "Tag")]
        public FieldTag[] Tags
        {
            get
            {
                _tags ??= Empty;

                return _tags;
            }
            set => _tags = value;
        }

        /// <summary>
        /// </summary>
        [XmlIgnore]
        public string EnabledTags
        {
            get
            {
                if (Tags == null)
                    return "";

                // Lists one enabled tag per line as "Id = Value", or the Id alone when the value
                // is empty.
                return string.Join("\n",
                    Tags.Where(x => x.IsEnabled)
                        .Select(x => x.Id != null ? string.IsNullOrEmpty(x.Value) == false ? x.Id + " = " + x.Value : x.Id : "<Keine ID>"));
            }
        }

        /// <summary>
        ///     Gets the disabled tags.
        /// </summary>
        /// <value>
        ///     The disabled tags.
        /// </value>
        [XmlIgnore]
        public string DisabledTags
        {
            get
            {
                if (Tags == null)
                    return "";

                return string.Join("\n",
                    Tags.Where(x => x.IsEnabled == false)
                        .Select(x => x.Id != null ? string.IsNullOrEmpty(x.Value) == false ? x.Id.Substring(1) + " = " + x.Value : x.Id.Substring(1) : ""));
            }
        }

        /// <summary>
        ///     given an id, it will output if any tag inside this instance has a tagid of id
        /// </summary>
        /// <param name="tagId">
        ///     The tag id.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public bool Contains(string tagId)
        {
            if (tagId == null) return false;
            // Also matches disabled tags, because their Id keeps the sign; the Id match ignores
            // case.
            foreach (var x in Tags)
                if (tagId.Equals(x.Id, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        /// <summary>
        ///     given an id, it will output if any tag inside this instance has a tagvalue of id
        /// </summary>
        /// <param name="tagValue">
        ///     The tag value.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public bool ContaintsValue(string tagValue)
        {
            if (tagValue == null) return false;
            foreach (var x in Tags)
                if (tagValue.Equals(x.Value))
                    return true;
            return false;
        }

        /// <summary>
        ///     given an id, it will output if any tag inside this instance has a tagid and tagvalue of id
        /// </summary>
        /// <param name="id">
        ///     The id.
        /// </param>
        /// <param name="tagValue">
        ///     The tag value.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public bool ContaintsIdAndValue(string id, string tagValue)
        {
            if (id == null) return false;
            if (tagValue == null) return false;
            foreach (var x in Tags)
                if (id.Equals(x.Id, System.StringComparison.OrdinalIgnoreCase) && tagValue.Equals(x.Value))
                    return true;
            return false;
        }

        /// <summary>
        /// </summary>
        /// <returns>
        ///     The <see cref="string" />.
        /// </returns>
        public override string ToString()
        {
            if (Tags == null)
                return "";

            // An empty but non-null value still gives "Id=", which differs from EnabledTags.
            return string.Join("\n", Tags.Where(x => x.IsEnabled).Select(y => y.Value != null ? $"{y.Id}={y.Value}" : y.Id).ToList());
        }

        /// <summary>
        /// Copies every tag, disabled ones too, so the copy shares no tag objects with the source.
        /// </summary>
        public FieldTags Copy()
        {
            var t = new FieldTags();
            if (Tags == null)
                return t;

            var tags = new List<FieldTag>();
            foreach (var tag in Tags)
                tags.Add(new FieldTag { Id = tag.Id, Value = tag.Value, PackageId = tag.PackageId });

            t.Tags = tags.ToArray();

            return t;
        }

        public static string TagsDebugView(Dictionary<string, string> tags)
        {
            if (tags == null)
                return "";

            var sb = new StringBuilder();
            sb.Append(", Tags(");
            foreach (KeyValuePair<string, string> keyValuePair in tags)
                sb.Append($"{keyValuePair.Key}:{keyValuePair.Value};");
            // Trim removes the last ";", for example ", Tags(a:1;b:2)".
            return $"{sb.ToString().Trim(';')})";
        }
    }
}
