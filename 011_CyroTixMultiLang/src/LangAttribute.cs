using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyroTix.Framework.Session;

namespace CyroTix.MultiLang
{
    /// <summary>
    /// This attribute is used to translate Enum values to the user language
    /// Use it like
    /// [Lang("303#Ein Lang Text zur Übersetzung", "111", "222")]
    /// Abstimmungsloses_Schreiben = 102,
    /// 
    /// Passend zu der 303 wird in der Übersetzungsdatei nach Übersetzungen gesucht.
    /// 111 und 222 sind optional und kommen zusätzlich in eine Keys-Array.
    /// Ausgegeben wird der es Keys[0], also "303#Text" als Schlüssel in den cyrotix.lang_LANG.txt eintragen.
    /// 
    /// </summary>
    public class LangAttribute : Attribute
    {
        public LangAttribute()
        {
        }

        /// <summary>
        /// Splits the first key off as the text; the rest become extra keys. An empty array throws
        /// on keys[0].
        /// </summary>
        public LangAttribute(params string[] keys) : this(keys != null ? keys[0] : "", keys != null ? keys.Select(item => item).Skip(1).ToArray() : null)
        {
            
        }

        /// <summary>
        /// Convert an Enum with a Lang-Attribute to its Lang-Text
        /// </summary>
        /// <param name="value"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static object ConvertEnumAttrToLang(object value, object parameter)
        {
            // Looks up the enum field for value and returns its translated key; without an
            // attribute the enum name is returned.
            if (value == null || value.ToString() == "")
            {
                return null;
            }
            try
            {
                try
                {
                    var fis = (value.GetType()).UnderlyingSystemType.GetFields(BindingFlags.Public | BindingFlags.Static | 
                                                                               BindingFlags.GetField);
                    // The cast to int requires an enum whose underlying type is int; other types
                    // throw and fall to value.ToString().
                    var fi = fis.FirstOrDefault(x => ((int) x.GetValue(null)) == ((int) value));

                    if (fi == null)
                    {
                        return null;
                    }

                    var attr = fi.GetCustomAttributes(typeof (LangAttribute), false).FirstOrDefault();

                    var attribute = attr as LangAttribute;
                    
		            if (attribute != null)
                    {
                        // parameter selects which key to use; an index past Keys throws and the
                        // enum name is returned.
                        var keyIdx = parameter == null ? 0 : int.Parse(parameter.ToString()); // OK PotentialNullReferenceException
                        var key = attribute.Keys[keyIdx];
                        long itemId;
                        // A purely numeric key is looked up as that id with "??" as fallback text.
                        if (long.TryParse(key, out itemId))
                        {
                            return LangHelper.T(itemId + "#??");
                        }
                        return key.Contains("#")
                            ? LangHelper.T(key)
                            : key;
                    }
                }
                catch
                {
                   
                }
                return value.ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="text">0#Originaltext</param>
        /// <param name="keys">weitere Schlüssel außer der Fid, die als Schlüssel interessant sind.</param>
        public LangAttribute(string text, params object[] keys)
        {
            this.Text = text;
            if (keys == null ||
                keys.Length == 0)
            {
                this.Keys = new[] { text };
            }
            else
            {
                var keyList = new List<string>{text};
                keyList.AddRange(keys.Select(item => item.ToString()));
                
                this.Keys = keyList.ToArray();
            }

            // Translation at construction happens only on a thread with a security token;
            // otherwise Text stays untranslated.
            if (SecurityToken.FromThread() != null)
            {
                this.Text = LangHelper.T(text, keys);
            }
        }

        /// <summary>
        /// [0]: FId__Feldname.txt
        /// weitere: zusätzliche Suchbegriffe in der Übersetzungsdatei 
        /// </summary>
        public string[] Keys { get; set; }

        public string Text { get; set; }

    }
}
