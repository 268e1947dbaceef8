/*
 * Translates enum values to and from the string keys stored in an OppAttributes attribute on each
 * enum field. Convert finds the field whose integer value equals the given value, reads its first
 * OppAttributes and returns one of its Keys; a field without the attribute yields the value's
 * ToString text. ConvertBack runs that mapping over every public static field of the target type
 * and returns the first field whose key equals the input text. GetOppAttribute and GetOppEnum are
 * thin wrappers that pass an integer key index.
 */
using System;
using System.Globalization;
using System.Linq;
using CyroTix.Framework.Attributes;
using CyroTix.Framework.Util;

namespace CyroTix.Toolkit.License.Legacy
{
    public static class Enum2AttribHelper
    {
        /// <summary>
        /// Always uses key index 0. A null value gives an empty string, and a value with no
        /// matching field makes First throw.
        /// </summary>
        public static string Convert(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            var val = value.ToString();
            var valOpp = TypeUtil.GetFields(value.GetType(), true, true, false)
                .Where(x => (int)x.GetValue(null) == (int)value)
                .First()
                .GetCustomAttributes(typeof(OppAttributes), false)
                .FirstOrDefault();
            if (valOpp == null)
            {
                return val;
            }
            var index = 0;
            val = ((OppAttributes)valOpp).Keys.Length == 1 ? ((OppAttributes)valOpp).Keys[0] : ((OppAttributes)valOpp).Keys[index];
            return val;
        }

        public static object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            var val = value.ToString();
            var valOpp = TypeUtil.GetFields(value.GetType(), true, true, false)
                .Where(x => (int)x.GetValue(null) == (int)value)
                .First()
                .GetCustomAttributes(typeof(OppAttributes), false)
                .FirstOrDefault();
            if (valOpp == null)
            {
                return val;
            }
            // The parameter is parsed from its text as the key index. A single-key attribute
            // ignores it; with several keys the index must lie within Keys.
            var index = parameter == null ? 0 : int.Parse(parameter.ToString());
            val = ((OppAttributes)valOpp).Keys.Length == 1 ? ((OppAttributes)valOpp).Keys[0] : ((OppAttributes)valOpp).Keys[index];
            return val;
        }

        public static object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumValues = targetType.UnderlyingSystemType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            // Only a boxed int counts as an index; any other parameter, a numeric string included,
            // falls back to 0.
            var index = parameter is int ? (int)parameter : 0;
            var t = enumValues.Select(enumField => new { enumField, attribValue = Convert(enumField.GetValue(null), typeof(string), index, null) })
                .Where(b => b.attribValue.ToString() == value.ToString())
                .Select(b => b.enumField)
                .Select(enumField => enumField.GetValue(null))
                .FirstOrDefault();
            // A lookup at index 0 that finds nothing is retried at index 1. For example, a field
            // with Keys {"A", "B"} is found from "B" only on that second pass.
            if (t == null && index == 0)
            {
                foreach (var enumField in enumValues.Select(enumField => new { enumField, attribValue = Convert(enumField.GetValue(null), typeof(string), 1, null) })
                    .Where(b => b.attribValue.ToString() == value.ToString())
                    .Select(b => b.enumField))
                {
                    t = enumField.GetValue(null);
                    break;
                }
            }
            // With no match the input value itself comes back unchanged, so a caller that casts
            // the result to the enum type throws on unknown text.
            return t ?? value;
        }

        public static object GetOppAttribute(object value, int index)
        {
            return Convert(value, typeof(string), index, null);
        }

        public static object GetOppEnum(object value, Type targetType, int index)
        {
            return ConvertBack(value, targetType, index, null);
        }
    }
}
