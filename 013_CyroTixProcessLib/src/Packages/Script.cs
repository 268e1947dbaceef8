/*
 * Holds one script named by a dotted full name, whose body is either XML or script text, each with
 * a separate unconfirmed copy. The content constructor sorts its text into the XML or script field
 * by an "<?xml" prefix, and the Has* properties report which fields are filled. Properties are
 * built lazily on first read, by parsing script text or by asking the process API service, and
 * ToolTip reads through them. Name, ParentNamespace and PackageId all derive from FullName, and
 * Clone copies the name, saved flag, type and XML fields into a fresh instance.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using CyroTix.Framework;
using CyroTix.Framework.Common;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Interpreter.Blocks;
using CyroTix.Process.Lib.Interpreter.Parser;
using CyroTix.Process.Lib.Server;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Process.Lib.Packages
{
    [Serializable, DebuggerDisplay("Script: {FullName}")]
    public class Script : ICloneable
    {
        /// <summary>
        /// XPath, relative to the current node, that selects every ScriptArgument element under the
        /// root's Properties/ScriptArguments.
        /// </summary>
        public const string ArgumentsXPath =
            @".//XmlRootNode/Properties/ScriptArguments/ScriptArgument";

        public const string ReturnTypeXPath =
            @".//XmlRootNode/Properties/ScriptResultTypeFullname";

        /// <summary>
        /// Pending XML text kept apart from _xmlContent; the unconfirmed script text below follows
        /// the same pattern.
        /// </summary>
        private string _unConfirmedXmlContent;
        private string _xmlContent;
        private bool _isConfirmed;

        private string _unConfirmedScriptContent;
        private string _scriptContent;

        // false: not saved yet, true: is saved
        private bool _saved = true;

        private string _fullNamespace;

        private ScriptProperties _properties;

        private MultiLangString _toolTip;

        public Script(string fullName, ScriptType type)
        {
            Guard.NotNullOrEmpty("fullName may never be empty", fullName);
            ScriptType = type;

            _fullNamespace = fullName;
            Saved = true;
        }

        public Script(string fullName, ScriptType type, string content)
        {
            Guard.NotNullOrEmpty("fullName may never be empty", fullName);
            Guard.NotNullOrEmpty("content may never be empty", content);
            ScriptType = type;

            _fullNamespace = fullName;
            Saved = true;

            // Leading whitespace is ignored before the prefix test: "  <?xml version=..." lands in
            // _xmlContent, while any other text, such as "return 1;", lands in _scriptContent, so
            // only one of the two is set.
            if (content.TrimStart().StartsWith("<?xml"))
            {
                _xmlContent = content;
            }
            else
            {
                _scriptContent = content;
            }
        }

        /// <summary>
        /// Fixed placeholder name and System type; Clone builds its copy through this constructor
        /// and then overwrites the name.
        /// </summary>
        public Script() : this("LHStart", ScriptType.System)
        {
        }

        public int PackageId
        {
            get
            {
                int resultId;
                // The package id is the integer before the first dot: "12.Tools.Round" gives 12,
                // while "Tools.Round", ".Round" (dot at index 0) or a name with no dot give 0.
                var dotIndex = FullName.IndexOf('.');
                if (dotIndex > 0 && int.TryParse(FullName.Substring(0, dotIndex), out resultId))
                    return resultId;
                return 0;
            }
        }

        public System.Collections.Generic.List<ScriptArgument> Arguments { get { return null; } }

        public Type ReturnType { get { return null; } }

        public ScriptProperties Properties
        {
            get
            {
                // The first read builds and caches the properties; the setter refuses null, so
                // once set a value can only be replaced.
                if (_properties != null) return _properties;
                CreateProperties();
                return _properties;
            }
            set { _properties = (value == null ? throw new System.Exception("ScriptProperties may not be deleted") : value); }
        }

        public ScriptProperties CreateProperties()
        {
            // Each call rebuilds and overwrites the cached properties: non-empty script text is
            // parsed locally into a ScriptBlock, otherwise the process API service is asked with
            // this script.
            if (!string.IsNullOrEmpty(ScriptContent))
            {
                var parsedScript
                    = ScriptParser.ParseScript(ScriptContent, false) as ScriptBlock;
                _properties = parsedScript.BuildOrFill(null);
            }
            else
            {
                _properties = CallableFactory.Call<IProcessApi>().GetScriptProperties(this);
            }

            return _properties;
        }

        public MultiLangString ToolTip
        {
            // Reading ToolTip goes through Properties and may therefore trigger parsing or a
            // service call; the stored _toolTip is returned only when the properties come back
            // null.
            get { return Properties != null ? Properties.MultiSummary : _toolTip; }
            set { _toolTip = value; }
        }

        /// <summary>
        /// Reflects only the value given to the ToolTip setter, not the summary from Properties.
        /// </summary>
        public bool IsToolTipLoaded => _toolTip != null;

        public bool IsConfirmed
        {
            get { return _isConfirmed; }
            set { _isConfirmed = value; }
        }

        public bool HasXmlContent
        {
            // Empty and null both count as no content.
            get { return !String.IsNullOrEmpty(_xmlContent); }
        }

        public bool HasUnconfirmedXmlContent
        {
            get { return !String.IsNullOrEmpty(_unConfirmedXmlContent); }
        }

        public bool HasScriptContent
        {
            get { return !String.IsNullOrEmpty(_scriptContent); }
        }

        public bool HasUnconfirmedScriptContent
        {
            get { return !String.IsNullOrEmpty(_unConfirmedScriptContent); }
        }

        public string UnConfirmedXmlContent { get { return null; } set => _unConfirmedXmlContent = value; }

        public string XmlContent { get { return null; } set => _xmlContent = value; }

        public string UnConfirmedScriptContent { get { return null; } set => _unConfirmedScriptContent = value; }

        public string ScriptContent { get { return null; } set => _scriptContent = value; }

        /// <summary>
        ///     The NS-less name _of_ the script - contains no dots.
        /// </summary>
        public string Name
        {
            get { return ScriptHelper.GetRuleName(FullName); }
            // Keeps the path part of FullName and appends the new name after a dot, so the package
            // prefix and folders stay unchanged.
            set { FullName = ScriptHelper.GetRulePath(FullName) + "." + value; }
        }

        /// <summary>
        /// Not written by XmlSerializer; a deserialized script gets true from the parameterless
        /// constructor.
        /// </summary>
        [XmlIgnore]
        public bool Saved
        {
            get { return _saved; }
            set { _saved = value; }
        }

        public string ParentNamespace => ScriptHelper.GetRulePath(FullName);

        public string FullName
        {
            get { return _fullNamespace; }
            set { _fullNamespace = value; }
        }

        /// <summary>
        /// Also skipped by XmlSerializer, so a deserialized script comes back with
        /// ScriptType.System.
        /// </summary>
        [XmlIgnore]
        public ScriptType ScriptType { get; set; }

        public object Clone()
        {
            // Script text, properties, tooltip and IsConfirmed are not copied and keep the
            // defaults of a new instance.
            return new Script
            {
                _fullNamespace = FullName,
                _saved = _saved,
                ScriptType = ScriptType,
                XmlContent = XmlContent,
                UnConfirmedXmlContent = UnConfirmedXmlContent
            };
        }
    }
}
