using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Framework.Util;
using CyroTix.MultiLang;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Consts;

namespace ZalroNor.Util
{
    public static class Helper
    {
        public static Type[] ScanAssembly(Assembly targetAssembly, CheckTypeDelegate del)
        {
            return targetAssembly.GetTypesSecure().Where(b => del(b)).ToArray();
        }

        /// <summary>
        /// Liefert einen String, in diesem wird ein Parameter dahingehend Escaped, dass alle Anführungszeichen escaped werden
        /// </summary>
        /// <param name="param">der zu escapende Parameter</param>
        /// <returns>String, der den escapeten Parameter liefert</returns>
        public static String EscapeString(string param)
        {
            // Only double quotes are escaped. Backslashes are left as they are.
            return param.Replace(@"""", @"\""");
        }

        public static string ReadXMLAttribute(string name, XmlReader reader)
        {
            reader.MoveToAttribute(name);
            reader.ReadAttributeValue();
            return reader.Value;
        }

        /// <summary>
        /// Wertet ein beliebiges TypeObjekt, das als object leigt aus.
        /// Dabei ist es erlaubt, alle Values wie folgt zu intepretieren:
        /// Integer: 0 ist false, ansonsten true
        /// String: Leerer String ist false, ansonsten kann der String ggf nicht als bool geparst werden, somit wird true zurueckgegeben
        /// Alle anderen Objekte werden auf NULL geprueft => NULL -> false, alle anderen Objekte -> true, da sie created sind
        /// </summary>
        /// <param name="ruleResult">Objekt, welches interpretiert werden soll</param>
        /// <returns>true oder false, jenachdem welches Ergebnis das gegebene Objekt liefert</returns>
        public static bool ReturnToBool(this object ruleResult)
        {
            if (ruleResult == null)
            {
                return false;
            }
            if (ruleResult is bool)
            {
                return (bool)ruleResult;
            }
            if (ruleResult is int)
            {
                return (int)ruleResult != 0;
            }
            if (ruleResult is double)
            {
                return (double)ruleResult != 0;
            }
            if (ruleResult is decimal)
            {
                return (decimal)ruleResult != decimal.Zero;
            }
            if (ruleResult is long)
            {
                return (long)ruleResult != 0;
            }
            if (ruleResult is string)
            {
                var s = ruleResult as string;
                if (string.IsNullOrEmpty(s))
                {
                    return false;
                }

                decimal decResult;
                // The number check comes first, so "0" is false and "1.5" is true.
                if (decimal.TryParse(s, out decResult))
                {
                    return decResult != decimal.Zero;
                }

                bool boolResult;
                return !(bool.TryParse(s, out boolResult) && !boolResult);
            }
            if (ruleResult is Guid)
            {
                return (Guid)ruleResult != Guid.Empty;
            }
            return !TypeUtil.IsValueType(ruleResult.GetType());
        }

        /// <summary>
        /// Wertet ein beliebiges TypeObjekt, das als object liegt als einen Integer aus.
        /// </summary>
        /// <param name="ruleResult">Objekt, welches interpretiert werden soll</param>
        /// <returns>der Integerwert, den das gegebene Objekt liefert</returns>
        public static int ReturnToInt(object ruleResult)
        {
            if (ruleResult == null)
            {
                return 0;
            }
            if (ruleResult is int)
            {
                return (int)ruleResult;
            }
            if (ruleResult is double)
            {
                return Convert.ToInt32((double)ruleResult);
            }
            if (ruleResult is decimal)
            {
                return Convert.ToInt32((decimal)ruleResult);
            }
            if (ruleResult is long)
            {
                return Convert.ToInt32((long)ruleResult);
            }
            if (ruleResult is String)
            {
                String s = ruleResult as String;
                if (String.IsNullOrEmpty(s))
                {
                    return 0;
                }

                int number;
                if (int.TryParse(s, out number))
                {
                    return number;
                }

                bool boolResult;
                if (bool.TryParse(s, out boolResult))
                {
                    return boolResult ? 1 : 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Wertet ein beliebiges TypeObjekt, das als object liegt als einen Guid aus.
        /// </summary>
        /// <param name="ruleResult">Objekt, welches interpretiert werden soll</param>
        /// <returns>Guid</returns>
        public static Guid ReturnToGuid(object ruleResult)
        {
            if (ruleResult == null)
                return new Guid();
            if (ruleResult is Guid)
                return (Guid)ruleResult;
            Guid result;
            if (ruleResult is String && Guid.TryParse((string)ruleResult, out result))
                return result;

            return new Guid();
        }
    }
}
