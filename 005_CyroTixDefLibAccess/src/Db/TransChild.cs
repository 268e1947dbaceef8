/*
 * Pairs a transaction child entry from the core definition with the resolved transaction table and
 * exposes its name, shortcut, package ids and tags. The name and the tag map are built on first
 * use and cached, while the shortcut is built anew on each read. Tags are matched by lower-cased
 * id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db
{
    public sealed class TransChild
    {
        private MultiLangString _name;

        [LanronoNonSerialized] private Dictionary<string, string> _tags;

        public TransChild(Core.TransChild transChild, DefDbTrans trans)
        {
            BaseTransChild = transChild;
            Trans = trans;
        }

        public Core.TransChild BaseTransChild { get; }

        public DefDbTrans Trans { get; }

        public TransFromTypeCatalogMode TransFromTypeCatalog => BaseTransChild.TransFromTypeCatalog;

        /// <summary>
        /// Uses the entry's own name when it is set and prints as non-empty, otherwise falls back
        /// to the transaction table's name; the chosen value is cached.
        /// </summary>
        public MultiLangString Name =>
            (_name != null
                ? _name
                : (_name =
                    BaseTransChild.Name != null && !string.IsNullOrEmpty(BaseTransChild.Name.ToString())
                        ? new MultiLangString(BaseTransChild.Name)
                        : Trans.Name));

        public MultiLangString Shortcut =>
            BaseTransChild.Shortcut != null ? new MultiLangString(BaseTransChild.Shortcut) : MultiLangString.Empty;

        [XmlAttribute]
        public int[] PackageId => BaseTransChild.PackageId;

        public Dictionary<string, string> TagsDictionary
        {
            get
            {
                if (_tags != null)
                {
                    return _tags;
                }
                // The empty map is cached too, so a child without tags is not rechecked.
                _tags = new Dictionary<string, string>();
                if (BaseTransChild == null || BaseTransChild.Tags == null || BaseTransChild.Tags.Tags == null ||
                    BaseTransChild.Tags.Tags.Length == 0)
                {
                    return _tags;
                }
                foreach (var tag in BaseTransChild.Tags.Tags)
                {
                    // Dictionary.Add throws ArgumentException when two tag ids differ only in
                    // case; a null value is stored as an empty string.
                    _tags.Add(tag.Id.ToLower(), tag.Value ?? "");
                }
                return _tags;
            }
        }

        public string Tag(string id)
        {
            // A null id, like an unknown one, gives null.
            if (id== null)
            {
                return null;
            }
            if (!TagsDictionary.TryGetValue(id.ToLower(), out var val))
            {
                return null;
            }
            return val;
        }
    }
}
