/*
 * Builds a display string from a template by replacing each {Name} with the value of the object's
 * public property of that name, found through reflection. Text outside braces is copied unchanged,
 * so "Id={Id} ok" on an object whose Id is 5 gives "Id=5 ok". Braces take plain property names
 * only, with no expressions or format specifiers.
 */
using System;
using System.Reflection;
using System.Text;

namespace CyroTix.Toolkit.Debug
{
    public class DebugUtils
    {
        public static string EvaluateDebuggerDisplay(object obj, string displayForm)
        {
            var sb = new StringBuilder("");
            var lastPos = 0;
            var type = obj.GetType();
            while (true)
            {
                // Each pass copies the literal text before the next '{', and lastPos moves past
                // the matching '}'. Without a further '{', the rest of the template is copied and
                // the loop ends.
                var first = displayForm.IndexOf('{', lastPos);
                if (first == -1)
                {
                    sb.Append(displayForm.Substring(lastPos));
                    break;
                }

                if (first != lastPos)
                {
                    sb.Append(displayForm.Substring(lastPos, first - lastPos));
                }

                var second = displayForm.IndexOf('}', first + 1);

                // An unclosed brace is dropped and the rest is copied as text, so "a{b" gives
                // "ab".
                if (second == -1)
                {
                    sb.Append(displayForm.Substring(first + 1));
                    break;
                }

                // An empty "{}" is skipped and adds nothing to the output.
                if (second - first > 1)
                {
                    var propName = displayForm.Substring(first + 1, second - first - 1);
                    var prop =
                        type.GetProperty(propName);

                    // An unknown name stops expansion: the text after its '{', including the '}'
                    // and everything beyond it, is copied literally.
                    if (prop == null)
                    {
                        sb.Append(displayForm.Substring(first + 1));
                        break;
                    }

                    var value = prop.GetValue(obj, null);

                    // A null property value shows as the text "NULL".
                    sb.Append(value?.ToString() ?? "NULL");
                }
                lastPos = second + 1;
            }
            return sb.ToString();
        }
    }
}
