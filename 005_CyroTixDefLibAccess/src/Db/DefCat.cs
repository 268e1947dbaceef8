/*
 * Wraps the core definition catalog and its members in access-layer objects, turning each core
 * member into a DefCatMember that holds converted multi-language texts, a parsed color and
 * lower-cased tag keys. DefCat copies the member list once at construction and exposes it
 * read-only.
 */
using System;
using System.Collections.Generic;
using CyroTix.DefLib.Access.Language;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Colors;
using System.Linq;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db
{
    public class DefCat
    {
        /// <summary>
        /// When the core catalog has no member list, DefCatMembers stays null, as it does with the
        /// parameterless constructor.
        /// </summary>
        public DefCat(Core.Db.DefCat defCat) {
            if (defCat.DefCatMembers != null) {
                DefCatMembers = defCat.DefCatMembers.Select(defCatMember => new DefCatMember(defCatMember)).ToList();
            }
        }

        public DefCat(List<DefCatMember> members)
        {
            DefCatMembers = members;
        }

        public DefCat() { }

        /// <summary>
        /// Gives 0 instead of failing when DefCatMembers is null.
        /// </summary>
        public int Count => DefCatMembers?.Count() ?? 0;

        public List<DefCatMember> DefCatMembers { get; }
    }

    public class DefCatMember
    {
        internal DefCatMember (Core.Db.DefCatMember defCatMember)
        {
            Key = defCatMember.Key;
            Value = new MultiLangStringDefCat(defCatMember.Value);
            // A missing description becomes MultiLangStringDefCat.EmptyMls instead of null.
            Description = defCatMember.Description == null ? MultiLangStringDefCat.EmptyMls : new MultiLangStringDefCat(defCatMember.Description);
            Color = ColorWrapper.ParseColor(defCatMember.Color, true);
            Pattern = defCatMember.Pattern;
            Icon = defCatMember.Icon;
            PackageId = defCatMember.PackageId;
            // Tags is created before the early return, so it is empty rather than null when the
            // core member has no tags.
            Tags = new Dictionary<string, string>();

            if (defCatMember.Tags == null || defCatMember.Tags.Tags == null) return;

            // Tags with a null, empty or whitespace Id are skipped.
            foreach (var keyValue in defCatMember.Tags.Tags.Where(kvp => !string.IsNullOrWhiteSpace(kvp.Id)))
            {
                // Keys are lower-cased, so Ids differing only in case, such as "Size" and "size",
                // collide and Add throws ArgumentException.
                Tags.Add(keyValue.Id.ToLower(), keyValue.Value);
            }
        }

        public DefCatMember(Int32 key, MultiLangStringDefCat value, MultiLangStringDefCat description, ColorWrapper color, String pattern, String icon, int[] packageId, Dictionary<string, string> tags)
        {
            Key = key;
            Value = value;
            Description = description;
            Color = color;
            Pattern = pattern;
            Icon = icon;
            PackageId = packageId;
            // A null tags argument is replaced by an empty dictionary.
            Tags = tags ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Leaves every property at its default, so Tags, Value and Description are null.
        /// </summary>
        public DefCatMember()
        {
        }

        public int Key { get; }
        public MultiLangStringDefCat Value { get; }
        public MultiLangStringDefCat Description { get; }
        public ColorWrapper Color { get; }
        public string Pattern { get; }
        public string Icon { get; }
        public int[] PackageId { get; }
        public Dictionary<string, string> Tags { get; }
    }
}
