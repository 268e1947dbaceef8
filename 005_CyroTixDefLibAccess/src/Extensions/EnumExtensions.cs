/*
 * Returns the FieldTypeAttribute on a FormatFunction enum member. Reflection finds the public
 * static field holding that value and reads its attribute, giving null when the member has none.
 */
using System.Linq;
using System.Reflection;
using CyroTix.DefLib.Access.Attributes;
using CyroTix.DefLib.Access.Enum;

namespace CyroTix.DefLib.Access.Extensions
{
    public static class EnumExtensions
    {
        public static FieldTypeAttribute GetFieldTypeAttribute(this FormatFunction func)
        {
            // First() throws when the value matches no declared member, such as an undefined
            // number cast to the enum.
            return func.GetType().UnderlyingSystemType.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField).Where(x => (FormatFunction) x.GetValue(null) == func).First()
                .GetCustomAttributes(typeof(FieldTypeAttribute), false).FirstOrDefault() as FieldTypeAttribute;
        }
    }
}
