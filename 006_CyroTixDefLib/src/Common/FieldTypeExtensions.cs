/*
 * Reads the usage flags of each FieldType value from the FieldUsagesAttribute placed on that enum
 * member, using reflection, and keeps the result per value in one static thread-safe cache. Every
 * query first goes through GetUsage. The bool queries answer false when the member carries no
 * attribute, so such a value is denied every usage. This holds even for flags that the attribute's
 * constructor sets to true. GetValue instead picks a property by its name and returns null when
 * there is no attribute or no matching bool property.
 */
namespace CyroTix.DefLib.Common
{
    using Framework.Collection;
    using System.Linq;
    using Enum;

    public static class FieldTypeExtensions
    {
        /// <summary>
        /// Keyed by enum value and shared by all callers and threads; an entry holds the attribute
        /// found for that value, which can be null when the member has none.
        /// </summary>
        private static readonly ThreadSafeDictionary<FieldType, FieldUsagesAttribute> Cache = new ThreadSafeDictionary<FieldType, FieldUsagesAttribute>();

        private static FieldUsagesAttribute GetUsage(this FieldType fieldType)
        {
            // Finds the public static enum field whose value equals fieldType, then takes its
            // FieldUsagesAttribute, ignoring inherited ones. First throws when no field matches,
            // for example for an int cast to FieldType that no member defines. When two members
            // share one value, whichever field GetFields returns first decides.
            return Cache.TryGetValueOrCreate(fieldType, () => (FieldUsagesAttribute)fieldType.GetType().UnderlyingSystemType.GetFields(System.Reflection.BindingFlags.Static
                                                                                                    | System.Reflection.BindingFlags.Public
                                                                                                    | System.Reflection.BindingFlags.GetField).First(x => (FieldType)x.GetValue(null) == fieldType)
                                                                                                    .GetCustomAttributes(typeof(FieldUsagesAttribute), false).FirstOrDefault());
        }

        public static bool? GetValue(this FieldType field, string usage)
        {
            var attr = GetUsage(field);
            if (attr == null)
                return null;
            // usage must match a public property name exactly, case included; "HasDigits" works,
            // "hasdigits" yields null.
            var prop = attr.GetType().GetProperty(usage);
            // The as-cast gives null for a property that is not bool, so null means both "no
            // attribute" and "no such bool flag".
            return prop?.GetValue(attr, null) as bool?;
        }

        public static bool IsVisible(this FieldType field)
        {
            var attr = GetUsage(field);
            // Without an attribute the answer is false, not the attribute's constructor default of
            // true; the same pattern holds for the methods below.
            return attr != null && attr.IsVisible;
        }

        public static bool IsSearchable(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.IsSearchable;
        }

        public static bool IsSelectable(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.IsSelectable;
        }

        public static bool HasDigits(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.HasDigits;
        }

        public static bool HasMinMax(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.HasMinMax;
        }

        public static bool HasLength(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.HasLength;
        }

        public static bool HasCatalog(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.HasCatalog;
        }

        public static bool HasDefCatalog(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.HasDefCatalog;
        }

        public static bool AllowOnCard(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowOnCard;
        }

        public static bool AllowInCatalog(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInCatalog;
        }

        public static bool AllowInNavi(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInNavi;
        }

        public static bool AllowInCrosstab(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInMobile;
        }

        public static bool AllowInSelection(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInSelection;
        }

        public static bool AllowInSearch(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInSearch;
        }

        public static bool AllowInCad(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInCad;
        }

        public static bool AllowInErb(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInErb;
        }

        public static bool AllowInMobile(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInMobile;
        }

        public static bool AllowInUTrans(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInUTrans;
        }

        public static bool AllowInUTransMobile(this FieldType field)
        {
            var attr = GetUsage(field);
            return attr != null && attr.AllowInUTransMobile;
        }
    }
}
