/*
 * Answers whether a field's type allows showing, searching, selecting, digits, length or min/max.
 * It does this by reading the FieldUsagesAttribute on the FieldType member that matches the field.
 * Each attribute lookup uses reflection once per FieldType, and the result is kept in a shared
 * cache.
 */
using System.Collections.Concurrent;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Access.Extensions
{
    public static class FieldTypeExtensions
    {
        /// <summary>
        /// Holds null for FieldType values whose member has no FieldUsagesAttribute, so the
        /// reflection is not repeated for them either.
        /// </summary>
        private static readonly ConcurrentDictionary<FieldType, FieldUsagesAttribute> Cache = new ConcurrentDictionary<FieldType, FieldUsagesAttribute>();


        private static FieldUsagesAttribute GetUsage(this Field field)
        {
            // Two threads can miss at the same time and both run the reflection, each then writing
            // the same result.
            if (!Cache.TryGetValue(field.FieldType, out var val))
            {
                // Scans the public static fields of the FieldType's runtime type for the one whose
                // value equals this field's type. First throws InvalidOperationException when no
                // field matches.
                val = field.FieldType.GetType().UnderlyingSystemType.GetFields(System.Reflection.BindingFlags.Public | 
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.GetField)
                    .First(x => (FieldType) x.GetValue(null) == field.FieldType)
                    .GetCustomAttributes(typeof(FieldUsagesAttribute), false).FirstOrDefault() as FieldUsagesAttribute;
                Cache[field.FieldType] = val;
            }
            return val;
        }

        public static bool IsVisible(this Field field)
        {
            var val = field.GetUsage();
            // A type without the attribute counts as not visible; the other predicates below
            // likewise return false.
            return val != null && val.IsVisible;
        }
        public static bool IsSearchable(this Field field)
        {
            var val = field.GetUsage();
            return val != null && val.IsSearchable;
        }
        public static bool IsSelectable(this Field field)
        {
            var val = field.GetUsage();
            return val != null && val.IsSelectable;
        }

        public static bool HasDigits(this Field field)
        {
            var val = field.GetUsage();
            return val != null && val.HasDigits;
        }
        public static bool HasLength(this Field field)
        {
            var val = field.GetUsage();
            return val != null && val.HasLength;
        }
        public static bool HasMinMax(this Field field)
        {
            var val = field.GetUsage();
            return val != null && val.HasMinMax;
        }


    }
}
