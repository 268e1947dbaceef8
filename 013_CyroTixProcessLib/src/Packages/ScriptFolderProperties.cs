/*
 * Describes a script folder through read-only, override, scope, type and structural flags, and
 * converts it to and from XML with one shared serializer. A static helper derives a folder scope
 * from a dotted full name by reading its second segment. GetChildScriptScope maps the folder scope
 * onto the matching script scope. Empty or unreadable XML yields default properties instead of an
 * error.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using CyroTix.Framework;
using CyroTix.Framework.Serialization;

namespace CyroTix.Process.Lib.Packages
{
    [Serializable]
    public class ScriptFolderProperties : ICloneable
    {
          /// <summary>
          /// Returns null when the name has no dot or its second segment matches no case, so
          /// callers must handle a missing scope.
          /// </summary>
          public static ScriptFolderScope? GenerateScopeFromNamespace(string fullName)
        {
            ScriptFolderScope? scope = null;
            var firstDotIndex = fullName.IndexOf('.');

            if (firstDotIndex != -1)
            {
                ////WORKAROUND TO DETECT BEGINING OF FIRST NAMESPACE
                var secondDotIndex = fullName.Skip(firstDotIndex + 1).ToList().IndexOf('.');
                // secondDotIndex counts from the character after the first dot, so it serves
                // directly as the substring length. For "A.Card.X" the first dot is at 1, the
                // offset within "Card.X" is 4, and Substring(2, 4) gives "Card". Without a second
                // dot the rest of the name is used, so "A.Card" also gives "Card".
                var mainFolder = secondDotIndex == -1 ? fullName.Substring(firstDotIndex + 1) : fullName.Substring(firstDotIndex + 1, secondDotIndex);

                // Matching is exact and case-sensitive: "card" or any unlisted segment leaves
                // scope null.
                switch (mainFolder)
                {
                    case "Card":
                        scope = ScriptFolderScope.GUI;
                        break;

                    case "Data":
                        scope = ScriptFolderScope.Server;
                        break;

                    case "Application":
                        scope = ScriptFolderScope.GUI;
                        break;

                    case "Calendar":
                        scope = ScriptFolderScope.GUI;
                        break;

                    case "Import":
                        // Only a two-part name such as "A.Import" gets None, because empty parts
                        // are dropped before counting. Deeper Import names return null.
                        if (fullName.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length == 2)
                            scope = ScriptFolderScope.None;
                        break;

                    case "Web":
                        scope = ScriptFolderScope.Server;
                        break;

                    case "Multi":
                        scope = ScriptFolderScope.Server;
                        break;

                    case "Export":
                    case "ExportServer":
                        scope = ScriptFolderScope.Server;
                        break;

                    case "Selection":
                        scope = ScriptFolderScope.GUI;
                        break;

                    case "Lib":
                        // Only the top-level "X.Lib", with exactly one dot, gets None. Deeper
                        // names such as "X.Lib.Y" return null.
                        if (fullName.EndsWith("Lib") && fullName.Count(n => n == '.') == 1)
                            scope = ScriptFolderScope.None;
                        break;

                    case "LibServer":
                        // Unlike Lib, deeper LibServer names such as "X.LibServer.Y" get Server,
                        // and only the top-level folder gets None.
                        if (fullName.EndsWith("LibServer") && fullName.Count(n => n == '.') == 1)
                            scope = ScriptFolderScope.None;
                        else
                            scope = ScriptFolderScope.Server;
                        break;

                    case "Mobile":
                        scope = ScriptFolderScope.Mobile;
                        break;

                    case "UnitTest":
                        // The top-level "X.UnitTest" gets None. Other names set Server only if
                        // their backslash-separated parts match the check below; otherwise they
                        // stay null.
                        if (fullName.EndsWith("UnitTest") && fullName.Count(n => n == '.') == 1)
                        {
                            scope = ScriptFolderScope.None;
                        }
                        else
                        {
                            var nameParts = fullName.Split(new[] { '\\' });
                            if (nameParts[0] == "UnitTest" && nameParts.Length > 1 && (nameParts[1] == "Normal" || nameParts[1] == "Compare"))
                                scope = ScriptFolderScope.Server;
                        }
                        break;

                    case "Dashboard":
                        // A two-part name gets None. For deeper names the third part chooses the
                        // scope: "A.Dashboard.Recorder" yields GUI, and "A.Dashboard.Alerts.X"
                        // yields Always. An unlisted third part leaves scope null.
                        var nameParts2 = fullName.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        if (nameParts2.Length == 2)
                        {
                            scope = ScriptFolderScope.None;
                        }
                        else if (nameParts2.Length >= 3 && nameParts2[2] == "Alerts")
                        {
                            scope = ScriptFolderScope.Always;
                        }
                        else if (nameParts2.Length >= 3 && nameParts2[2] == "AlertsClient")
                        {
                            scope = ScriptFolderScope.GUI;
                        }
                        else if (nameParts2.Length >= 3 && nameParts2[2] == "AlertsServer")
                        {
                            scope = ScriptFolderScope.Server;
                        }
                        else if (nameParts2.Length >= 3 && nameParts2[2] == "Conditions")
                        {
                            scope = ScriptFolderScope.Always;
                        }
                        else if (nameParts2.Length >= 3 && nameParts2[2] == "Postprocess")
                        {
                            scope = ScriptFolderScope.Always;
                        }
                        else if (nameParts2.Length >= 3 && nameParts2[2] == "Recorder")
                        {
                            scope = ScriptFolderScope.GUI;
                        }
                        else if (nameParts2.Length >= 3 && nameParts2[2] == "Sources")
                        {
                            scope = ScriptFolderScope.Always;
                        }

                        break;

                    case "ExportGui":
                        scope = ScriptFolderScope.GUI;
                        break;
                }
            }
            return scope;
        }

        public ScriptFolderProperties()
        {
        }

        public bool IsReadOnly { get; set; }
        public bool IsOverride { get; set; }

        public ScriptFolderScope Scope { get; set; }

        /// <summary>
        /// Each of the five folder scopes maps to the script scope of the same name. Any other
        /// value, such as an undefined cast integer, throws ArgumentOutOfRangeException.
        /// </summary>
        public ScriptScope GetChildScriptScope()
        {
            switch (Scope)
            {
                case ScriptFolderScope.GUI:
                    return ScriptScope.GUI;
                case ScriptFolderScope.Server:
                    return ScriptScope.Server;
                case ScriptFolderScope.Always:
                    return ScriptScope.Always;
                case ScriptFolderScope.Mobile:
                    return ScriptScope.Mobile;
                case ScriptFolderScope.None:
                    return ScriptScope.None;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public ScriptType Type { get; set; }

        public bool IsStructuralFolder { get; set; }

        /// <summary>
        /// Created during type initialization with ScriptFolderType and ScriptFolderScope as extra
        /// known types. Both conversion methods below share it.
        /// </summary>
        private static readonly XmlSerializer _xmlSerializer = XmlSerializerCache.GetSerializer(typeof(ScriptFolderProperties), new[] { typeof(ScriptFolderType), typeof(ScriptFolderScope) });

        public static string CreatePropertiesString(ScriptFolderProperties props)
        {
            using (var stream = new MemoryStream())
            {
                _xmlSerializer.Serialize(stream, props);
                // GetBuffer returns the whole internal array, which may be longer than the data
                // written. Only the first stream.Length bytes are therefore decoded.
                return new string(Encoding.UTF8.GetChars(stream.GetBuffer(), 0, (int)stream.Length));
            }
        }

        public static ScriptFolderProperties CreateProperties(string content)
        {
            // Null or empty content returns a fresh default instance without parsing.
            if (string.IsNullOrEmpty(content))
                return new ScriptFolderProperties();

            // Any deserialization exception, such as one from malformed XML, is swallowed and
            // defaults are returned. Callers cannot tell bad input from empty input.
            try
            {
                return _xmlSerializer.Deserialize(new StringReader(content)) as ScriptFolderProperties;
            }
            catch (System.Exception)
            {
                return new ScriptFolderProperties();
            }
        }

        /// <summary>
        /// IsReadOnly, IsOverride, Scope and Type are copied; IsStructuralFolder comes back as
        /// default.
        /// </summary>
        public object Clone()
        {
            return new ScriptFolderProperties { IsReadOnly = IsReadOnly, IsOverride = IsOverride, Scope = Scope, Type = Type };
        }
    }
}
