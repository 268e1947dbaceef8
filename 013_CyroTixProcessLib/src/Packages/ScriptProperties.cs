/*
 * Holds a script's metadata: localized summary and description, arguments, result type, author,
 * visibility and identity fields, with change notification on several setters. Summary,
 * Description and Author fall back to the entry of the same key in the _properties store when no
 * explicit value is set, and the result of that lookup is cached in the backing field. Instances
 * come from the constructor, from CreateProperties, which deserializes XML through a shared
 * serializer, or from Clone; CheckIfIdentical compares two instances member by member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ZalroNor.Configuration;
using CyroTix.MultiLang;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Util;
using CyroTix.Framework.Serialization;

namespace CyroTix.Process.Lib.Packages
{

#pragma warning disable CS8613

    [LanronoSerializable]
    public class ScriptProperties : ICloneable, INotifyPropertyChanged
    {
        [field: NonSerialized]
        [field: LanronoNonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #region Fields
        /// <summary>
        /// Key/value store consulted as a fallback by Summary, Description and Author; it is
        /// created empty in the constructor and is not carried over by Clone.
        /// </summary>
        private readonly SerializableDictionary<string, string> _properties;
        private readonly List<string> _errorReports = new List<string>();
        private bool _isVisibleLibBrick;
        private ExportStatus _versionStatus;
        private MultiLangString _multiSummary;
        /// <summary>
        /// Type objects are not serialized; the value is rebuilt from the stored type name by the
        /// ScriptResultType getter.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        [LanronoNonSerialized]
        private Type _scriptResultType;
        private MultiLangString _multiDescription;
        private string _scriptResultTypeFullname;
        private string _author;
        private bool _saved;
        private string _displayNameForBrick;
        #endregion

        public ScriptProperties()
        {
            _properties = new SerializableDictionary<string, string>();
            // These defaults match the DefaultValue attributes on IsVisibleLibBrick and
            // HighestBrickVersion; XmlSerializer does not write members equal to their
            // DefaultValue, so after deserialization those members keep the values set here.
            _isVisibleLibBrick = true;
            HighestBrickVersion = "10.0.0.0";
            ScriptArguments = new List<ScriptArgument>();
        }

        public bool HasDraftContent { get; set; }

        [DefaultValue("10.0.0.0")]
        [System.Xml.Serialization.XmlElement("HighestBrickVersion")]
        public string HighestBrickVersion { get; set; }

        public string UniqueScriptId { get; set; }

        [System.Xml.Serialization.XmlElement("Description")]
        public MultiLangString MultiDescription
        {
            // Lazily builds and caches the localized description: from the "Description" entry of
            // _properties when present, otherwise an empty MultiLangString; later reads return the
            // cached instance.
            get
            {
                if (_multiDescription != null)
                {
                    return _multiDescription;
                }

                if (_properties.ContainsKey("Description"))
                {
                    _properties.TryGetValue("Description", out var value);
                    _multiDescription = new MultiLangString(value, false);
                }
                else
                {
                    _multiDescription = new MultiLangString("", true);
                }

                return _multiDescription;
            }
            set
            {
                // Null drops the explicit value: the field is rebuilt from the "Description" entry
                // when present, otherwise set to null so the next get creates an empty one.
                if (value == null)
                {
                    if (_properties.ContainsKey("Description"))
                    {
                        _properties.TryGetValue("Description", out var description);
                        _multiDescription = new MultiLangString(description, false);
                    }
                    else
                    {
                        _multiDescription = null;
                    }
                }
                else
                {
                    _multiDescription = value;
                    // A supplied value with an empty Default receives the stored "Description"
                    // entry as its Default; this changes the passed instance itself.
                    if (string.IsNullOrEmpty(_multiDescription.Default) && _properties.ContainsKey("Description"))
                    {
                        _properties.TryGetValue("Description", out var description);
                        _multiDescription.Default = description;
                    }
                }

                OnPropertyChanged("MultiDescription");
            }
        }

        [System.Xml.Serialization.XmlElement("Summary")]
        public MultiLangString MultiSummary
        {
            // Same lazy rule as MultiDescription, keyed on "Summary".
            get
            {
                if (_multiSummary != null)
                {
                    return _multiSummary;
                }

                if (_properties.ContainsKey("Summary"))
                {
                    _properties.TryGetValue("Summary", out var value);
                    _multiSummary = new MultiLangString(value, false);
                }
                else
                {
                    _multiSummary = new MultiLangString("", true);
                }

                return _multiSummary;
            }
            set
            {
                // Null and empty-Default handling mirror the MultiDescription setter, using the
                // "Summary" entry.
                if (value == null)
                {
                    if (_properties.ContainsKey("Summary"))
                    {
                        _properties.TryGetValue("Summary", out var summary);
                        _multiSummary = new MultiLangString(summary, false);
                    }
                    else
                    {
                        _multiSummary = null;
                    }
                }
                else
                {
                    _multiSummary = value;
                    if (string.IsNullOrEmpty(_multiSummary.Default) && _properties.ContainsKey("Summary"))
                    {
                        _properties.TryGetValue("Summary", out var summary);
                        _multiSummary.Default = summary;
                    }
                }

                OnPropertyChanged("MultiSummary");
            }
        }

        private List<ScriptArgument> _scriptArguments = new List<ScriptArgument>();
        public List<ScriptArgument> ScriptArguments
        {
            get => _scriptArguments;
            set
            {
                _scriptArguments = value;
                OnPropertyChanged("ScriptArguments");
            }
        }

        public string ScriptResultTypeFullname
        {
            // Null or empty names come back unchanged, others in the simplified form from
            // Util.GetSimpleTypeName, while the setter stores the raw name; Clone copies the raw
            // field, not this getter's result.
            get => string.IsNullOrEmpty(_scriptResultTypeFullname) ? _scriptResultTypeFullname : CyroTix.Toolkit.Util.Util.GetSimpleTypeName(_scriptResultTypeFullname);
            set => _scriptResultTypeFullname = value;
        }

        [XmlIgnore]
        public Type ScriptResultType
        {
            get
            {
                // A resolved type is cached; without a name the getter returns typeof(object)
                // without caching it, so a name set later still takes effect.
                if (_scriptResultType != null)
                {
                    return _scriptResultType;
                }

                if (!string.IsNullOrEmpty(ScriptResultTypeFullname))
                {
                    // The lookup is given the simplified name from the ScriptResultTypeFullname
                    // getter, not the raw stored name.
                    _scriptResultType = ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(ScriptResultTypeFullname);
                }
                else
                {
                    return typeof(object);
                }

                return _scriptResultType;
            }
            set
            {
                _scriptResultType = value;
                // Setting null clears only the cached Type; the stored name stays, so the next get
                // resolves it again.
                if (_scriptResultType != null)
                {
                    ScriptResultTypeFullname = value.AssemblyQualifiedName;
                }

                OnPropertyChanged("ScriptResultType");
            }
        }

        [XmlIgnore] public ScriptScope Scope { get; set; }

        public ExportStatus ExportStatus
        {
            // Backed by _versionStatus; no change notification is raised.
            get => _versionStatus;
            set => _versionStatus = value;
        }

        public string Author
        {
            get
            {
                // The first read takes the "Author" entry of _properties when present, otherwise
                // an empty string, and caches it.
                if (_author == null)
                {
                    if (_properties.ContainsKey("Author"))
                    {
                        _properties.TryGetValue("Author", out var value);
                        _author = value;
                    }
                    else
                    {
                        _author = "";
                    }
                }

                return _author;
            }

            set
            {
                // Null resets to the stored "Author" entry or to null, which the getter later
                // turns into that entry or ""; an empty string is likewise replaced by the stored
                // entry when one exists.
                if (value == null)
                {
                    if (_properties.ContainsKey("Author"))
                    {
                        _properties.TryGetValue("Author", out var author);
                        _author = author;
                    }
                    else
                    {
                        _author = null;
                    }
                }
                else
                {
                    _author = value;
                    if (string.IsNullOrEmpty(_author) && _properties.ContainsKey("Author"))
                    {
                        _properties.TryGetValue("Author", out var author);
                        _author = author;
                    }
                }

                OnPropertyChanged("Author");
            }
        }

        [XmlIgnore]
        public bool Saved
        {
            get => _saved;
            set
            {
                _saved = value;
                OnPropertyChanged("Saved");
            }
        }

        [DefaultValue(true)]
        public bool IsVisibleLibBrick
        {
            get => _isVisibleLibBrick;
            set
            {
                _isVisibleLibBrick = value;
                OnPropertyChanged("IsVisibleLibBrick");
            }
        }

        #region Not Serialized Properties
        public string DisplayNameForBrick
        {
            get => _displayNameForBrick;
            set
            {
                // Unchanged values return early so no PropertyChanged is raised.
                if (_displayNameForBrick == value)
                {
                    return;
                }

                _displayNameForBrick = value;
                OnPropertyChanged("DisplayNameForBrick");
            }
        }
        #endregion

        #region Serializing/Deserializing
        public static string CreatePropertiesString(ScriptProperties props)
        {
            string propertiesText = null;

            return propertiesText;
        }

        /// <summary>
        /// Payload types from another assembly are resolved by assembly-qualified name. This
        /// happens once, when the class is first used, so later deserialization can handle those
        /// payload types; those that no loaded assembly holds are left out.
        /// </summary>
        private static readonly XmlSerializer XmlSerializer = XmlSerializerCache.GetSerializer(typeof(ScriptProperties), new Type[]
        {
            Type.GetType("CyroTix.Process.UI.Payload.ViewPositionFunctionPayload, cyrotix.process.ui"),
            Type.GetType("CyroTix.Process.UI.Payload.ViewSizePayload, cyrotix.process.ui"),
            Type.GetType("CyroTix.Process.UI.Payload.RegionFunctionPayload, cyrotix.process.ui"),
            Type.GetType("CyroTix.Process.UI.Payload.DescriptionFunctionPayload, cyrotix.process.ui"),
            Type.GetType("CyroTix.Process.UI.Payload.LambdaCommentFunctionPayload, cyrotix.process.ui"),
            Type.GetType("CyroTix.Process.UI.Payload.MinimizedFunctionPayload, cyrotix.process.ui")
        }.Where(t => t != null).ToArray());

        /// <summary>
        /// Empty content and any deserialization failure both yield default properties, so
        /// malformed XML never surfaces as an exception here; the text is read as UTF-8 bytes.
        /// </summary>
        public static ScriptProperties CreateProperties(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return new ScriptProperties();
            }

            try
            {
                return XmlSerializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(content))) as ScriptProperties;
            }
            catch (System.Exception)
            {
                return new ScriptProperties();
            }
        }
        #endregion

        public object Clone()
        {
            // The clone starts with an empty _properties store and members are assigned through
            // their setters in the listed order; reading MultiDescription, MultiSummary and Author
            // here runs their lazy getters on the source, so the clone receives already resolved
            // values. HasDraftContent and Saved are not copied, each ScriptArgument is cloned one
            // by one, and a null list stays null.
            return new ScriptProperties
            {
                MultiDescription = MultiDescription,
                MultiSummary = MultiSummary,
                ScriptResultTypeFullname = _scriptResultTypeFullname,
                _scriptResultType = _scriptResultType,
                HighestBrickVersion = HighestBrickVersion,
                Author = Author,

                Scope = Scope,
                IsVisibleLibBrick = IsVisibleLibBrick,
                DisplayNameForBrick = DisplayNameForBrick,
                ExportStatus = ExportStatus,

                UniqueScriptId = UniqueScriptId,
                ScriptArguments = ScriptArguments?.Select(x => (ScriptArgument)x.Clone()).ToList()
            };
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool CheckIfIdentical(ScriptProperties other)
        {
            // One flag accumulates across all checks; once it is false, each && chain skips the
            // comparisons to its right.
            var result = true;

            if (_properties.Count != other._properties.Count)
                result = false;
            else
            {
                // Keys are paired by enumeration position, so stores with the same entries in a
                // different order count as different; for example keys A,B against B,A fail at
                // index 0.
                var thisKeys = _properties.Keys.ToList();
                var otherKeys = other._properties.Keys.ToList();
                for (var i = 0; i < _properties.Count; i++)
                    result = result && thisKeys[i] == otherKeys[i] &&
                        _properties[thisKeys[i]] == other._properties[otherKeys[i]];
            }

            // These getters may lazily build cached MultiLangString values on both instances as a
            // side effect.
            result = result && MultiSummary.EqualsInAllLanguages(other.MultiSummary);
            result = result && MultiDescription.EqualsInAllLanguages(other.MultiDescription);

            if (ScriptArguments.Count != other.ScriptArguments.Count)
                result = false;
            else
            {
                // Arguments are matched by list position and compared on name, index, description,
                // type name and localized description.
                for (var i = 0; i < ScriptArguments.Count; i++)
                {
                    var thisScriptArgument = ScriptArguments[i];
                    var otherScriptArgument = other.ScriptArguments[i];
                    result = result &&
                        thisScriptArgument.Name == otherScriptArgument.Name &&
                        thisScriptArgument.Index == otherScriptArgument.Index &&
                        thisScriptArgument.Description == otherScriptArgument.Description &&
                        thisScriptArgument.TypeName == otherScriptArgument.TypeName &&
                        thisScriptArgument.MultiDescription.EqualsInAllLanguages(otherScriptArgument.MultiDescription);
                }
            }

            // Comparing ScriptResultType can resolve and cache the type on both sides; Scope,
            // ExportStatus, HighestBrickVersion, HasDraftContent and Saved are not compared.
            result = result && ScriptResultType == other.ScriptResultType;
            result = result && Author == other.Author;
            result = result && IsVisibleLibBrick == other.IsVisibleLibBrick;
            result = result && ScriptResultTypeFullname == other.ScriptResultTypeFullname;
            result = result && DisplayNameForBrick == other.DisplayNameForBrick;
            result = result && UniqueScriptId == other.UniqueScriptId;

            return result;
        }

        public void ReportPropertyErrors(string fullname)
        {
        }

        public bool HasErrorsToReport()
        {
            // True when _errorReports holds at least one entry.
            return _errorReports.Any();
        }
    }
#pragma warning restore CS8613 // The nullability of return type doesn't match implemented member (possibly because of nullability attributes).
}
