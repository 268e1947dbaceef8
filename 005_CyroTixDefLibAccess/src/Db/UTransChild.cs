/*
 * Pairs a user transaction child entry from the core definition with its resolved table and
 * exposes its name, shortcut, package ids and tags, much like the ordinary child wrapper. Its tag
 * map also stores the first tag's value under the empty key, so Tag with a null or empty id
 * returns that value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db
{
    public sealed class UTransChild
    {
        [LanronoNonSerialized] private Dictionary<string, string> _tags;
        private MultiLangString _name;

        public UTransChild(Core.UTransChild uTransChild, DefDbUTrans utrans)
        {
            BaseUTransChild = uTransChild;
            UTrans = utrans;
        }

        public Core.UTransChild BaseUTransChild { get; }

        public DefDbUTrans UTrans { get; }

        /// <summary>
        /// Falls back to the table's name unless the entry's name has a non-empty Default; the
        /// result is cached.
        /// </summary>
        public MultiLangString Name => _name ?? (_name =
                                           BaseUTransChild.Name != null
                                           && !string.IsNullOrEmpty(BaseUTransChild.Name.Default)
                                               ? new MultiLangString(BaseUTransChild.Name)
                                               : UTrans.Name);

        public MultiLangString Shortcut =>
            BaseUTransChild.Shortcut != null ? new MultiLangString(BaseUTransChild.Shortcut) : MultiLangString.Empty;

        [XmlAttribute]
        public int[] PackageId => BaseUTransChild.PackageId;

        public string Tag(string id)
        {
            if (id == null)
            {
                id = "";
            }
            if (!TagsDictionary.TryGetValue(id.ToLower(), out var val))
            {
                return null;
            }
            return val;
        }
        public Dictionary<string, string> TagsDictionary
        {
            get
            {
                if (_tags != null)
                {
                    return _tags;
                }
                // When there is no entry or no tags, a fresh empty map is returned and nothing is
                // cached, so each read repeats the checks.
                if (BaseUTransChild == null)
                {
                    return new Dictionary<string, string>();
                }
                if (BaseUTransChild.Tags == null || BaseUTransChild.Tags.Tags == null || BaseUTransChild.Tags.Tags.Length == 0)
                {
                    return new Dictionary<string, string>();
                }
                _tags = new Dictionary<string, string>();
                // Example: tags ("A","1") and ("b", null) give {"":"1", "a":"1", "b":""}; the
                // empty-key value is taken without null replacement, and a tag whose id is empty
                // overwrites it.
                _tags[""] = BaseUTransChild.Tags.Tags.First().Value;
                foreach (var tag in BaseUTransChild.Tags.Tags)
                {
                    // Indexer assignment lets a later tag replace an earlier one whose id differs
                    // only in case, instead of throwing.
                    _tags[tag.Id.ToLower()] = tag.Value ?? "";
                }
                return _tags;
            }
        }
    }
}
