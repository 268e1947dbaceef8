using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Xml;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;

namespace CyroTix.MultiLang
{
    [Serializable]
    [LanronoSerializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MultiLangString: IComparable, INotifyPropertyChanged, ICloneable
    {
        #region Fields

        private static MultiLangString _empty;
        /// <summary>
        /// Marker for a slot that EmptyIfIdentical found equal to the other object's slot. CopyTo
        /// and CopyFromIfEmpty treat it as empty and ChangePostfix leaves it untouched, but
        /// IsEmpty, IsFilled, Length and the indexer see it as ordinary text.
        /// </summary>
        private const string EmptyIfIdenticalPlaceholder = "E19731A4-0F6A-4C6C-A99F-4727751ECBF8";
        private long _langDbEntry;
        protected string[] _langs;

        #endregion

        #region Events

        [field: LanronoNonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates Object with emptylanguages.
        /// </summary>
        public MultiLangString()
        {
            // One slot per language: index = (int)LHLangs - 1.
            _langs = new string[LangHelper.LangCount + 1];
        }

        /// <summary>
        /// Creates object by exiting Language Array.
        /// </summary>
        /// <param name="langs">String Array containing languages elements.</param>
        public MultiLangString(string[] langs)
        {
            // The array is stored without copying, so later writes by the caller show up in this
            // object.
            if (langs.Length != LangHelper.LangCount + 1)
            {
                // --- DE: sollte auf jeden Fall der Fall sein!
                throw new ArgumentException("passed langs array is not long enough", nameof(langs));
            }
            _langs = langs;
        }

        /// <summary>
        /// Creates a new MultiLangString object using a strongly typed Dictionary&lt;Languages?, string>.
        /// </summary>
        /// <param name="vals">Dictionary containing languages and texts</param>
        /// <exception cref="ArgumentNullException">If the dictionary (or it's keys or values) are null</exception>
        public MultiLangString(Dictionary<LHLangs, string> vals): this()
        {
            foreach (KeyValuePair<LHLangs, string> kvp in vals)
            {
                // LHLangs.Default is an alias for the main language.
                if (kvp.Key == LHLangs.Default)
                {
                    this[LangHelper.MainLang()] = kvp.Value; // DE: Default ist Alias für MainLang
                }
                else
                {
                    this[kvp.Key] = kvp.Value;
                }
            }
        }

        /// <param name="other">Another MLS, who's strings should be copied to this one.</param>
        public MultiLangString(MultiLangString other, bool setDefaultValueIfEmpty = false): this()
        {
            // A null source leaves all slots unset.
            other?.CopyTo(this, setDefaultValueIfEmpty);

        }

       
        /// <summary>
        /// Creates a new MultiLangString object with a languageId and text for that specific language.
        /// All other members of the class are set to null.
        /// </summary>
        /// <param name="languageId">String which specifies the Language (e.g."de" or "en")</param>
        /// <param name="text">Value that must be assigned to the specified language Id</param>

        public MultiLangString(string languageId, string text) : this()
        {
            Set(languageId, text);
        }

        /// <summary>
        ///     Creates a new MultiLangString object with a text for one specific/unknown language.
        /// </summary>
        /// <param name="unknownLanguageString">Text to assign</param>
        /// <param name="setAll">Specifies language or All languages</param>
        public MultiLangString(string unknownLanguageString, bool setAll = false): this()
        {
            if (!setAll)
            {
                this[CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower()] = unknownLanguageString;
            }
            else
            {
                Set(unknownLanguageString, true);
            }
        }

        /// <summary>
        /// Creates a MultiLangString with the text in the current culture's language
        /// and the bracketed text in all other languages.
        /// </summary>
        /// <param name="text">Text to assign</param>
        /// <returns>A new MultiLangString</returns>
        public static MultiLangString CreateWithActualLanguageFillOthers(string text)
        {
            MultiLangString ret = new MultiLangString("", false);
            ret.Set(CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower(), text);
            // Only languages that are still empty receive the bracketed text. For example, with
            // the culture "de" and "Save", De = "Save" and En = "[Save]".
            foreach (LHLangs lang in LangHelper.AllLanguages.Where(l => string.IsNullOrEmpty(ret[l])))
            {
                ret[lang] = "[" + text + "]";
            }
            return ret;
        }

        /// <summary>
        /// Copies the given MultiLangString and fills the empty languages with its bracketed default.
        /// </summary>
        /// <param name="mls">Source</param>
        /// <returns>A new MultiLangString</returns>
        public static MultiLangString CopyFilledAndFillIfEmpty(MultiLangString mls)
        {
            MultiLangString ret = new MultiLangString(mls, false);
            foreach (LHLangs lang in LangHelper.AllLanguages.Where(l => string.IsNullOrEmpty(ret[l])))
            {
                // When the source has no Default, empty slots stay null. Default may itself
                // already be bracketed when the main language is empty.
                ret[lang] = !string.IsNullOrEmpty(mls.Default) ? "[" + mls.Default + "]" : null;
            }
            return ret;
        }

        #endregion

        #region Proberties

        /// <summary>
        /// Attach a Index (valid Range from 0-10) to get an Language String.
        /// </summary>
        /// <param name="lang">LHLanguage enumeration LHLanguage.</param>
        /// <returns> Returns the appropriate language string.</returns>
        public string this[LHLangs lang]
        {
            get { return this[GetLangIndex(lang)]; }
            set
            {
                this[GetLangIndex(lang)] = value;
            }
        }

        /// <summary>
        /// Attach a Index (valid Range from 0-10) to get an Language String.
        /// </summary>
        /// <param name="lang">LHLanguage as String.</param>
        /// <returns> Returns the appropriate language string.</returns>
        public string this[string lang]
        {
            get { return this[GetLangIndex(lang)]; }
            set { this[GetLangIndex(lang)] = value; }
        }

        /// <summary>
        /// Attach a Index (valid Range from 0-10) to get an Language String.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns> Returns the appropriate language string for German, English or French.</returns>
        public string this[int index]
        {
            get
            {
                // Out-of-range reads return "". The setter has no such check and throws.
                if ((index < 0) || (index >= LangArraySize))
                {
                    return "";
                }

                var ret = _langs[index];

                // An unset slot falls back to the translation store while LangDbEntry is positive.
                // The enum value is the index plus one, and the key is the id as a decimal string.
                // Nothing is cached, so every read queries the store again.
                if ((String.IsNullOrEmpty(ret) == true) && (_langDbEntry > 0))
                {
                    ret = LHLang.Instance((LHLangs)(index + 1)).T(String.Format("{0}", _langDbEntry));
                }

                return ret;
            }
            set
            {
                // Empty text is stored as null, so "" and null count as the same value. No event
                // is raised when the slot does not change.
                value = string.IsNullOrEmpty(value) ? null : value;

                if (_langs[index] != value)
                {
                    _langs[index] = value;

                    if (value != null)
                    {
                        // --- DE: wenn es noch keinen Default gibt, den setzen wir!

                        if (Default == null)
                        {
                            Default = value;
                            OnPropertyChanged("Default");
                        }
                    }

                    // Builds the property name from the two-letter id, e.g. "en" gives "En". This
                    // must match the De, En, ... property names so that bindings refresh. It reads
                    // two characters, so the id must have at least two.
                    string langName = LangHelper.ToString((LHLangs)(index + 1));
                    
                    OnPropertyChanged(langName[0].ToString().ToUpper() + langName[1]);
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public string Default
        {
            get
            {
                // Fallback order: the main language as is, then German in brackets, then the first
                // filled slot from index 1 in brackets. For example, with English as main language
                // left empty and De = "Haus", this returns "[Haus]". Only raw slots are read, so
                // translation-store text is never used here.
                int index = GetLangIndex(LangHelper.MainLang());
                if (_langs[index] != null)
                {
                    return _langs[index];
                }
                else if (_langs[GetLangIndex(LHLangs.German)] != null)
                {
                    return $"[{_langs[GetLangIndex(LHLangs.German)]}]";
                }

                for (int i = 1; i < LangArraySize; i++)
                {
                    string val = _langs[i];
                    if (val != null)
                    {
                        return $"[{val}]";
                    }
                }

                return null;
            }
            set
            {
                // Writes only the main-language slot and raises only "Default", not the
                // per-language property name.
                int index = GetLangIndex(LangHelper.MainLang());
                value = string.IsNullOrEmpty(value) ? null : value;

                if (_langs[index] != value)
                {
                    _langs[index] = value;
                    OnPropertyChanged("Default");
                }
            }
        }

        [Browsable(false)]
        [DisplayName("Lang-ID")]
        [ParenthesizePropertyName(true)]
        [DefaultValue(0)]
        [XmlAttribute("LangId")]
        public long LangDbEntry
        {
            get { return _langDbEntry; }
            set
            {
                // Setting the same id again returns early, so it does not reload the texts.
                if (value == _langDbEntry)
                {
                    return;
                }
                _langDbEntry = value;

                // An id of zero or less overwrites every slot with "", and a positive id
                // overwrites every slot eagerly from the store. In both cases any texts set by
                // hand are lost, and no PropertyChanged is raised.
                if (_langDbEntry <= 0)
                {
                    for (int index = 0; index < _langs.Length; index++)
                    {
                        _langs[index] = "";
                    }
                }
                else
                {
                    for (int index = 0; index < _langs.Length; index++)
                    {
                        _langs[index] = LHLang.Instance((LHLangs)(index + 1)).T(_langDbEntry);
                    }
                }
            }
        }

        /// <summary>
        /// The longest raw text in characters, for example De "Haus" and En "House" give 5. It is 0
        /// when all slots are null.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public int Length
        {
            get
            {
                int max = 0;
                for (int i = 0; i < LangArraySize; i++)
                {
                    if (_langs[i] != null)
                    {
                        max = Math.Max(max, _langs[i].Length);
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// Goes through the indexer, so store fallback and change events apply. The property name
        /// must match the name built in the indexer setter.
        /// </summary>
        public string De
        {
            get
            { return this[LHLangs.German]; }
            set { this[LHLangs.German] = value; }
        }
        public string En
        {
            get { return this[LHLangs.English]; }
            set { this[LHLangs.English] = value; }
        }
        public string Fr
        {
            get { return this[LHLangs.French]; }
            set { this[LHLangs.French] = value; }
        }
        public string Ru
        {
            get { return this[LHLangs.Russian]; }
            set { this[LHLangs.Russian] = value; }
        }
        public string Es
        {
            get { return this[LHLangs.Spanish]; }
            set { this[LHLangs.Spanish] = value; }
        }
        public string Zh
        {
            get { return this[LHLangs.Chinese]; }
            set { this[LHLangs.Chinese] = value; }
        }
        public string It
        {
            get { return this[LHLangs.Italian]; }
            set { this[LHLangs.Italian] = value; }
        }
        public string Pt
        {
            get { return this[LHLangs.Portuguese]; }
            set { this[LHLangs.Portuguese] = value; }
        }
        public string Pl
        {
            get { return this[LHLangs.Polish]; }
            set { this[LHLangs.Polish] = value; }
        }
        public string Tr
        {
            get { return this[LHLangs.Turkish]; }
            set { this[LHLangs.Turkish] = value; }
        }
        public string Uk
        {
            get { return this[LHLangs.Ukrainian]; }
            set { this[LHLangs.Ukrainian] = value; }
        }
        public string Hu
        {
            get { return this[LHLangs.Hungarian]; }
            set { this[LHLangs.Hungarian] = value; }
        }
        public string Cs
        {
            get { return this[LHLangs.Czech]; }
            set { this[LHLangs.Czech] = value; }
        }
        public string Ja
        {
            get { return this[LHLangs.Japanese]; }
            set { this[LHLangs.Japanese] = value; }
        }
        public string Hr
        {
            get { return this[LHLangs.Croatian]; }
            set { this[LHLangs.Croatian] = value; }
        }
        public string Et
        {
            get { return this[LHLangs.Estonian]; }
            set { this[LHLangs.Estonian] = value; }
        }
        public string Fi
        {
            get { return this[LHLangs.Finnish]; }
            set { this[LHLangs.Finnish] = value; }
        }
        public string Sk
        {
            get { return this[LHLangs.Slovak]; }
            set { this[LHLangs.Slovak] = value; }
        }
        public string Sl
        {
            get { return this[LHLangs.Slovenian]; }
            set { this[LHLangs.Slovenian] = value; }
        }
        public string Ar
        {
            get { return this[LHLangs.Arabic]; }
            set { this[LHLangs.Arabic] = value; }
        }
        public string Bg
        {
            get { return this[LHLangs.Bulgarian]; }
            set { this[LHLangs.Bulgarian] = value; }
        }
        public string Bs
        {
            get { return this[LHLangs.Bosnian]; }
            set { this[LHLangs.Bosnian] = value; }
        }
        public string Sr
        {
            get { return this[LHLangs.Serbian]; }
            set { this[LHLangs.Serbian] = value; }
        }
        public string Da
        {
            get { return this[LHLangs.Danish]; }
            set { this[LHLangs.Danish] = value; }
        }
        public string Nl
        {
            get { return this[LHLangs.Dutch]; }
            set { this[LHLangs.Dutch] = value; }
        }
        public string Ro
        {
            get { return this[LHLangs.Romanian]; }
            set { this[LHLangs.Romanian] = value; }
        }
        public string Hy
        {
            get { return this[LHLangs.Armenian]; }
            set { this[LHLangs.Armenian] = value; }
        }
        public string Hi
        {
            get { return this[LHLangs.Hindi]; }
            set { this[LHLangs.Hindi] = value; }
        }

        #endregion

        #region Public Member /Funktions


        /// <summary>
        ///     Determines whether a specified value in the collection.
        /// </summary>
        /// <param name="value">The object to locate in the collection.</param>
        /// <param name="lang">Language to check; all languages if null.</param>
        /// <returns>True if value is found in the collection; otherwise, false.</returns>
        public bool CheckEntry(string value, LHLangs? lang = null)
        {
            // Reads go through the indexer, so a null value matches any unset slot.
            if (lang == null)
            {
                return LangHelper.AllLanguages.Any(l => this[l] == value);
            }
            return LangHelper.AllLanguages.Any(l => this[lang.Value] == value);
        }

        /// <summary>
        ///     Create Xml String
        /// </summary>
        /// <returns>string in XMl</returns>
        public string GetLangsAsXml()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Serializing goes through XmlSerialize, which can set Default on this instance.
            // InnerXml returns only the child elements, so attributes of the root element such as
            // LangId are not included.
            xmlDoc.LoadXml(XmlSerialize(this));

            var xmlElement = xmlDoc.DocumentElement;
            return xmlElement != null ? xmlElement.InnerXml : "";
        }

        #region override Methods


        /// <summary>
        /// Determines whether two MultiLangString-Objects have the same value.
        /// </summary>
        /// <param name="obj">The equivalence to test.</param>
        /// <returns>True if the object is a MultiLangString and equal to other strings or MultiLangStrings: 
        /// <see cref="Equals(MultiLangString mls)"/>(). 
        /// False"/>. A Description overrider.</returns>
        public override bool Equals(object obj)
        {
            // Equality compares only the text for the thread's UI language, with Default as
            // fallback. Two objects that differ only in other languages are therefore equal.
            if (obj is string)
            {
                return ToString().Equals(obj);
            }
            var multiLangString = obj as MultiLangString;
            if (multiLangString == null)
            {
                return false;
            }
            
            return ToString() == multiLangString.ToString();
            
        }

        /// <summary>
        /// This method will be used for dictionary lookup etc
        /// It has to return a value that will be equal for equal objects
        /// 
        /// Also before .NET 3.0 there was a bug in WPF which often popped up in 
        /// BindingGroup.CommitEdit, ItemCollection.Remove, ... if your class implements GetHashCode.
        /// Refer to http://support.microsoft.com/kb/930197 for more information. 
        /// </summary>
        /// <returns>Hashcode of the string in the current language (or the default)</returns>
        public override int GetHashCode()
        {
            // Uses the same text as Equals so that the hash stays consistent with it. The hash
            // depends on the thread's UI language, so a key stored under one language may not be
            // found under another.
            string cur = Get(null, true);
            if (cur == null)
            {
                return 0;
            }

            return cur.GetHashCode();

        }

        /// <summary>
        /// Same as the Concat(string str) right described above.
        /// </summary>
        /// <param name="right">See Concat(string str)</param>
        /// <returns>See Concat(string str)</returns>
        public MultiLangString Concat(string right)
        {
            string[] r = new string[LangArraySize];
            for (int i = 0; i < LangArraySize; i++)
            {
                if (_langs[i] != null)
                {
                    // Null slots stay null. The result has no LangDbEntry. An array of
                    // LangArraySize passes the length check in the constructor.
                    r[i] = _langs[i] + right;
                }
            }
            return new MultiLangString(r);
        }

        public MultiLangString ConcatOtherMultiLangString(MultiLangString right, string mid = "")
        {
            string[] r = new string[LangArraySize];
            for (int i = 0; i < LangArraySize; i++)
            {
                if (!string.IsNullOrEmpty(_langs[i]))
                {
                    // right[i] reads through the indexer and may be null, which concatenation
                    // treats as "". Default is then replaced with the joined defaults, which may
                    // contain brackets.
                    r[i] = _langs[i] + mid + right[i];
                }
            }
            return new MultiLangString(r)
            {
                Default = Default + mid + right.Default
            };
        }

        /// <summary>
        /// Creates a deep copy of an existing MLS Object.
        /// </summary>
        /// <returns> A value of type MultiLangString</returns>
        public MultiLangString Copy()
        {
            return (MultiLangString)Clone();
        }
        
        /// <summary>
        /// Clone method (from the <see cref="ICloneable"/> interface).
        /// </summary>
        /// <returns>A complete copy of the MultiLangString as Object.</returns>
        public virtual object Clone()
        {
            MultiLangString mls = new MultiLangString();
            CopyTo(mls);
            return mls;
        }
        
        /// <summary>
        /// <para>
        /// Support the .NET Framework <see cref="Type.ToString"/> instance method for type specifictions.
        /// </para>
        /// </summary>
        /// <returns>String component or an empty String.</returns>
        public override string ToString()
        {
            return Get(null, true) ?? string.Empty;
        }

        /// <summary>
        /// <para>
        /// Defines the way the MultiLangString-Object is converted to a string.
        /// </para>
        /// </summary>
        /// <param name="lang">LHLanguage attribute which defines language specification for Strings.</param>
        /// <param name="defaultIfEmpty">bool attribute.Default true</param>
        /// <returns>String.</returns>
        /// <example><code>
        ///     string[] test = new string[3];
        ///     test[GetLangIndex(LangHelper.MainLang())]  = "hallo";
        ///     test[GetLangIndex(LHLangs.English)]= "hello";
        ///     test[GetLangIndex(LHLangs.French)] = "salut";
        ///     
        ///     MLString myString = new MLString(test); 
        /// </code>
        /// <para>
        ///     Creates a string object. This string content can changed with the following values for param lang{ LHLangs.German, LHLangs.English, LHLangs.French })
        /// </para>
        /// </example>
        /// <remarks>
        /// <para>Will always return a valid string (using <see cref="string.Empty"/>
        /// for null values).</para>
        /// </remarks>
        public string ToString(LHLangs lang, bool defaultIfEmpty = false)
        {
            // LHLangs.Default returns Default, which is null when every slot is empty. For other
            // languages, defaultIfEmpty wraps the fallback in brackets. For example, an empty En
            // with Default "Haus" gives "[Haus]", and with no Default at all it gives "[]".
            var result = Default;
            if (lang != LHLangs.Default)
            {
                result = this[GetLangIndex(lang)];
                if (defaultIfEmpty && string.IsNullOrEmpty(result))
                {
                    result = Default;
                    if (string.IsNullOrEmpty(result))
                    {
                        result = string.Empty;
                    }
                    result = $"[{result}]";
                }
                else if (string.IsNullOrEmpty(result))
                {
                    result = string.Empty;
                }
            }
            // The @APPNAME@ placeholder is replaced with LHLang.AppName.
            return result?.Replace("@APPNAME@", LHLang.AppName);
        }

        /// <summary>
        /// Sets a text for a specified language or for all languages.
        /// </summary>
        /// <param name="text">string value</param>
        /// <param name="all">bool attribute because it is a two-way function. For more informations see the example. Default by false.</param>
        /// <example><code>
        ///     string test = "hallo";
        ///     MultiLangString unknownString = new MultiLangString();
        ///     unknownString.Set(test);
        ///         
        ///     MultiLangString allangs = new MultiLangString();
        ///     allangs.Set(test, true);
        /// </code>
        /// <code>
        ///     MultiLangString unknownString = unknownString is same as
        ///     MultiLangString unknownString = new MultiLangString(LangHelper.MainLang().ToString.ToLower(), test);
        ///         
        ///     MultiLangString allangs = allangs is same as
        ///     MultiLangString allangs = new MultiLangString(test);
        /// </code>
        /// </example>
        public void Set(string text, bool all = false)
        {
            if (all)
            {
                // Each language is set through the indexer, so each raises its own event.
                foreach (LHLangs lang in LangHelper.AllLanguages)
                {
                    this[lang] = text;
                }
            }
            else
            {
                Set(CultureInfo.CurrentCulture.TwoLetterISOLanguageName, text);
            }
        }

        /// <summary>
        /// Sets a text for a specified language.
        /// </summary>
        /// <example><code>
        ///     string test = "hallo";
        ///     string eng = "en";
        ///     MultiLangString unknownString = new MultiLangString();
        ///     unknownString.Set(eng, test);
        /// </code>
        /// </example>
        /// <param name="langId">string representation of a LH-language.</param>
        /// <param name="text">text which represents the language.</param>
        public void Set(string langId, string text)
        {
            // The "--" pseudo-language sets LangDbEntry. Text that does not parse as a long is
            // ignored without an error.
            if (langId == "--")
            {
                if (long.TryParse(text, out var id))
                {
                    LangDbEntry = id;
                }
            }
            else
            {
                this[langId] = text;
            }
        }

        /// <summary>
        ///     Get a string by specified language.
        /// </summary>
        /// <param name="langId">String representation of a language, e.g. "de".</param>
        /// <param name="defaultIfNull">Flag which defines if the first entry, which is no empty, is responsible for the representation of the hole object.</param>
        /// <param name="allowReplace">flag controlling whether placeholders in the string should be replaced</param>
        /// <returns>A string representation of the object.</returns>
        public string Get(string langId = null, bool defaultIfNull = false, bool allowReplace = true)
        {
            string result;
            if (langId == null)
            {
                SecurityToken token = SecurityToken.FromThread();
                // Without a security token on the thread, German ("de") is used.
                langId = token == null ? "de" : token.TwoLetterIsoNameUi;
            }

            // "--" is a pseudo-language for the store id and is formatted in the invariant
            // culture, so Set("--", Get("--")) round-trips.
            if (langId == "--")
            {
                return LangDbEntry.ToString(CultureInfo.InvariantCulture);
            }

            result = this[langId];
            // The Default fallback applies only to null, not to "".
            if (result == null && defaultIfNull)
            {
                result = Default;
            }

            return !allowReplace ? result : result?.Replace("@APPNAME@", LHLang.AppName);
        }

        /// <summary>
        /// Copy all languages from this into the mls.
        /// </summary>
        /// <param name="mls">the target</param>
        protected void CopyTo(MultiLangString mls, bool setDefaultValueIfEmpty = false)
        {
            // Replaces the target's array with a copy of this one. Strings are immutable, so a
            // shallow array copy is enough. Event subscribers are not copied.
            mls._langs = (string[])_langs.Clone();
            mls._langDbEntry = _langDbEntry;

            if (setDefaultValueIfEmpty)
            {
                for (int i = 0; i < LangArraySize; i++)
                {
                    // Default is read again for every slot, so once the main-language slot has
                    // been filled, later slots receive that value.
                    if (string.IsNullOrEmpty(mls._langs[i]) || mls._langs[i] == EmptyIfIdenticalPlaceholder)
                    {
                        mls._langs[i] = mls.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Copy the missing languages from mls into this.
        /// </summary>
        /// <param name="mls">source</param>
        public void CopyFromIfEmpty(MultiLangString mls)
        {
            for (int i = 0; i < LangArraySize; i++)
            {
                // Fills only empty or marker slots, taking the source's raw slot, so a slot that
                // is null in the source stays null. A null source throws.
                if (string.IsNullOrEmpty(_langs[i]) || _langs[i] == EmptyIfIdenticalPlaceholder)
                {
                    if (i < LangArraySize)
                    {
                        _langs[i] = mls._langs[i];
                    }
                    else
                    {
                        _langs[i] = mls.Default;
                    }
                }
            }
        }

        /// <summary>
        /// <para>Replaces all language values which content equals the other object.</para>
        /// </summary>
        /// <param name="mls">Source-Objekt.</param>
        public void EmptyIfIdentical(MultiLangString mls)
        {
            for (int i = 0; i < LangArraySize; i++)
            {
                if (i >= LangArraySize)
                {
                    _langs[i] = EmptyIfIdenticalPlaceholder;
                }
                else
                {
                    // Two null slots are equal, so they are replaced with the marker as well.
                    if (_langs[i] == mls._langs[i])
                    {
                        _langs[i] = EmptyIfIdenticalPlaceholder;
                    }
                }
            }
        }
        
        /// <summary>
        /// <para>Replaces all language values which content evaluates as NULL to empty strings.</para>
        /// <para>Equal implications to iterating through all FillLangs methods and setting string.Empty respective,
        /// if string content is null.</para>
        /// </summary>
        public void EmptyIfNull()
        {
            for (int i = 0; i < LangArraySize; i++)
            {
                if (this[i] == null)
                {
                    _langs[i] = "";
                }
            }
        }
        
        /// <summary>
        /// <para>Checks if there is an equality of the original and foreign components.</para>
        /// </summary>
        /// <param name="mls">Foreign object for a compare.</param>
        /// <returns>True if both members (local and foreign object) are equal; otherwise false.</returns>
        public bool EqualsInAllLanguages(MultiLangString mls)
        {
            bool ret = true;
            for (int i = 0; i < LangArraySize; i++)
            {
                // Null and "" are equal here. Only raw slots are compared, plus the store id.
                ret = ret && IsEqualInLanguage(mls._langs[i], _langs[i]);
            }

            ret = ret && mls.LangDbEntry == LangDbEntry;

            return ret;
        }

        /// <summary>
        /// <para>Checks if there is an equality in at least one language of the original and foreign components.</para>
        /// </summary>
        /// <param name="mls">Foreign object for a compare.</param>
        /// <returns>True if MLS's members (local and foreign object) are equal; otherwise false.</returns>
        public bool EqualsInAnyLanguage(MultiLangString mls)
        {
            for (int i = 0; i < LangArraySize; i++)
            {
                // Slots that are empty on both sides are skipped, so two empty objects return
                // false.
                if (!string.IsNullOrEmpty(mls._langs[i]) || !string.IsNullOrEmpty(_langs[i]))
                {
                    if (IsEqualInLanguage(mls._langs[i], _langs[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        public MultiLangString LoadTerms()
        {
            MultiLangString ret = (MultiLangString) Clone();
            // With no store id, this is a plain copy. The loop writes through the indexer, so
            // empty store results are stored as null.
            if (LangDbEntry == 0)
            {
                return ret;
            }

            for (int i = 0; i < LangArraySize; i++)
            {
                ret[i] = LHLang.Instance((LHLangs) (i + 1)).T(LangDbEntry + "#??");
            }

            return ret;
        }

        /// <summary>
        /// Checks or controls if values exists.
        /// </summary>
        /// <returns>True if there are no values otherwise false.</returns>
        public bool IsEmpty()
        {
            for (int i = 0; i < LangArraySize; i++)
            {
                // Reads through the indexer, so text from the store counts as content.
                if (!string.IsNullOrEmpty(this[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsEmpty(IEnumerable<LHLangs> langs)
        {
            foreach (var l in langs)
            {
                if (!string.IsNullOrEmpty(this[l]))
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsFilled(IEnumerable<LHLangs> langs = null)
        {
            // Null means all supported languages.
            langs = langs ?? LangHelper.AllLanguages;
            foreach (var l in langs)
            {
                if (string.IsNullOrEmpty(this[l]))
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsFilled(IEnumerable<string> langs)
        {
            return IsFilled(langs.Select(LangHelper.FromString));
        }

        /// <summary>
        /// Returns the HashCode of a whole Package which is a sum of all HashCodes from this Package.
        /// (Use the same Framework Version (Register Version like Win7) to get the same HashCode!)
        /// Use "--" for Id (or something else!) but set LangDbEntry for Id
        /// </summary>
        /// <returns></returns>
        public int GetPackageHashCode()
        {
            int sum = 0;

            for (int i = 0; i < LangArraySize; i++)
            {
                // XOR of the hashes of each language's text, including store fallback, so the
                // order of languages does not matter. Two equal texts in two slots cancel each
                // other out. String hashes are randomized per process on .NET Core, so this value
                // must not be persisted.
                sum ^= this[i] == null ? 0 : this[i].GetHashCode();
            }

            return sum;
        }

        /// <summary>
        /// Copy only existing and new languages in language-list in AddRightsGroup. All other going to be deleted.
        /// </summary>
        /// <returns>All new added languages as MultiLangString.</returns>
        public static MultiLangString CopyAndCheckMultiLangName(MultiLangStringLangId mls)
        {
            MultiLangString groupName = new MultiLangString();

            foreach (LHLangs attribute in LangHelper.AllLanguages)
            {
                groupName[attribute] = mls[attribute];
            }
            return groupName;
        }

        #endregion

        #endregion

        #region Public Operators

        /// <summary>
        /// <para>Operator for equality comparison of MultiLangString with MultiLangString.</para>
        /// </summary>
        /// <param name="a">MultiLangString attribute.</param>
        /// <param name="b">MultiLangString attribute.</param>
        public static bool operator ==(MultiLangString a, MultiLangString b)
        {
            // Casting to object avoids calling this operator again. Two null references are equal,
            // and a null on one side only is not.
            if ((object)a == null)
            {
                return (object)b == null;
            }

            return a.Equals(b);
        }
        
        /// <summary>
        /// <para>Operator for nonequality comparison of MultiLangString with MultiLangString.</para>
        /// </summary>
        /// <param name="a">MultiLangString attribute.</param>
        /// <param name="b">MultiLangString attribute.</param>
        public static bool operator !=(MultiLangString a, MultiLangString b)
        {
            return !(a == b);
        }

        /// <summary>
        /// <para>Operator for additions with MultiLangString and MultiLangString.</para>
        /// </summary>
        /// <param name="mat1">MultiLangString attribute.</param>
        /// <param name="mat2">MultiLangString attribute.</param>
        /// <returns>The sum of the attribute MultiLangString object mat1 and mat2.</returns>
        public static MultiLangString operator +(MultiLangString mat1, MultiLangString mat2)
        {
            // If one operand is null, the other operand itself is returned, not a copy, so
            // changing the result changes that operand.
            if (mat1 == null)
            {
                return mat2;
            }
            if (mat2 == null)
            {
                return mat1;
            }
            // Per slot, the texts are joined when both are filled, otherwise the filled one is
            // used. For example, "Haus" + "tür" gives "Haustür", and null + "door" gives "door".
            // LangDbEntry is not carried over.
            string[] ret = new string[LangHelper.LangCount + 1];
            for (int i = 0; i < ret.Length; i++)
            {
                if (!string.IsNullOrEmpty(mat1._langs[i]))
                {
                    ret[i] = mat1._langs[i];
                }

                if (!string.IsNullOrEmpty(ret[i]))
                {
                    if (!string.IsNullOrEmpty(mat2._langs[i]))
                    {
                        ret[i] += mat2._langs[i];
                    }
                }
                else
                {
                    ret[i] = mat2._langs[i];
                }
            }
            return new MultiLangString(ret);
        }

        #endregion

        #region Static Methods
        /// <summary>
        ///     Checks to see if specified string is null or if the string value returned equals empty.
        /// </summary>
        /// <param name="str">MultiLangString Object.</param>
        /// <returns>True if empty or false if not</returns>
        public static bool IsNullOrEmpty(MultiLangString str)
        {
            // Checks only the current-language text with Default fallback.
            return null == str || String.IsNullOrEmpty(str.ToString());
        }

        private static bool IsEqualInLanguage(string s1, string s2)
        {
            // Treats null and "" as equal.
            if (string.IsNullOrEmpty(s1))
            {
                return string.IsNullOrEmpty(s2);
            }
            
            return !string.IsNullOrEmpty(s2) && s1 == s2;
        }
    
        public static string MlsHelper(MultiLangString mls)
        {
            // Null gives "(null)", and an empty Default gives "(empty)".
            return mls == null ? "(null)" : !String.IsNullOrEmpty(mls.Default) ? mls.Default : "(empty)";
        }


        /// <summary>
        /// <para>Determines whether a specified String for an instance of MultiLangString may be null.</para>
        /// </summary>
        /// <param name="str">MultiLangString Attribute. A MultiLangString object which may be null.</param>
        /// <returns>True if null otherwise false.</returns>
        /// <remarks>
        /// <para>This method bypasses the static method <see cref="String.IsNullOrEmpty"/>.</para>
        /// For example: 
        /// MultiLangString,. the return value of evaluating <see cref="String.IsNullOrEmpty"/>
        /// is never going to returns true. Therefore <see cref="MlsNull"/> methode is implemented.
        /// </remarks>
        public static bool MlsNull(MultiLangString str)
        {
            return str == null;
        }

        /// <summary>
        /// <para>
        /// Determines whether a specified String for an instance of MultiLangString may be null.
        /// or if the string value returned equals empty.
        /// </para>
        /// </summary>
        /// <param name="str">MultiLangString Attribute.</param>
        /// <returns>True if the value from the specified MultiLangString object is empty otherwise false.</returns>
        /// <remarks>
        /// <para>This method determines whether a specified String for an instance of MultiLangString may be null
        /// or if the string value returned equals empty, same as <see cref="MlsNull"/>.
        /// The native compare is done with <see cref="string.Empty"/>
        /// if your specified <see cref="string.Length"/> is zero (for example: "")..</para>
        /// </remarks>
        public static bool MlsEmpty(MultiLangString str)
        {
            // Unlike MlsNothing, a null reference returns false here.
            return str != null && string.IsNullOrEmpty(str.Default);
        }

        /// <summary>
        /// <para>
        /// Determines whether a specified String for an instance of MultiLangString may be null.
        /// or if the string value returned equals empty.This two specified methods are combined. (<see cref="MlsNull"/> <see cref="MlsEmpty"/>)
        /// </para>
        /// </summary>
        /// <param name="str">MultiLangString Attribute. A MultiLangString object which may be null.</param>
        /// <returns>True if
        /// if the specified string object is <see cref="str"/> null, <see cref="string.Length"/> is zero (""),
        /// otherwise false.</returns>
        /// <remarks>
        /// <para> Combination of methode <see cref="MlsEmpty"/> and the specified
        /// <see cref="MultiLangString"/> possible <see cref="str"/> null.</para>
        /// </remarks>
        public static bool MlsNothing(MultiLangString str)
        {
            return str == null || string.IsNullOrEmpty(str.Default);
        }
        
        /// <summary>
        /// <para>Determines whether a specified components for an instance of MultiLangString are same.</para>
        /// </summary>
        /// <param name="str1"><see cref="MLString"/> object attribute.</param>
        /// <param name="str2"><see cref="MLString"/> object attribute.</param>
        /// <returns>True if is the same as a specified MultiLangString object(<see cref="str1"/>,<see cref="str2"/>) otherwise false.</returns>
        /// <remarks>
        /// <para>Checks Default only. Not every single language.</para>
        /// </remarks>
        public static bool MlsSame(MultiLangString str1, MultiLangString str2)
        {
            if (str1 == null || str2 == null)
            {
                return false;
            }

            for (int i = 0; i < LangHelper.LangCount + 1; i++)
            {
                string s1 = str1._langs[i];
                string s2 = str2._langs[i];
                // Returns false when any slot is filled on only one side. Defaults are compared
                // only when str1 has one.
                if ((String.IsNullOrEmpty(s1) && !String.IsNullOrEmpty(s2))
                     || (!String.IsNullOrEmpty(s1) && String.IsNullOrEmpty(s2)))
                {
                    return false;
                }

                if (!(String.IsNullOrEmpty(str1.Default) ? true : str1.Default.Equals(str2.Default)))
                {
                    return false;
                }
            }

            return true;
        }

        public static implicit operator string(MultiLangString str)
        {
            // Null converts to "", and anything else converts to the current-language text.
            if (str == null)
            {
                return "";
            }

            return str.ToString();
        }
        #endregion

        #region Private Member Funktions and overrider

        #region IComparable


        /// <summary>
        /// Compares least one instance to the next (ascending order).
        /// </summary>
        /// <param name="obj">Testing object.</param>
        /// <returns>Integer of comparable instances.</returns>
        public int CompareTo(object obj)
        {
            // A null or non-MultiLangString argument returns 1, so this object sorts after it. The
            // comparison is ordinal on the current-language text, and String.Compare orders null
            // before any string.
            var mlsString = obj as MultiLangString;
            if (mlsString == null)
            {
                return 1;
            }

            string ci = Get(null, true);
            string cc = mlsString.Get(null, true);

            return String.Compare(ci, cc, StringComparison.Ordinal);
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Invokes the <see cref="PropertyChanged"/> event for the given property name.  Nothing
        /// happens if the event has no listeners.
        /// </summary>
        /// <param name="name">Name of the changed property</param>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #endregion

        #region Static Methods

        #region Serialization

        /// <summary>
        /// Serialize to an XML-String.
        /// </summary>
        /// <param name="obj">MultiLangString object to serialize.</param>
        /// <returns>XML-String.</returns>
        public static string XmlSerialize(MultiLangString obj)
        {
            if (String.IsNullOrEmpty(obj.Default))
            {
                // Side effect: the passed object is changed. When every slot is empty, the
                // current-language text (for example from the store) is written into the
                // main-language slot before serializing. A null argument throws.
                obj.Default = obj.ToString();
            }
            return XmlSerializerCache.Serialize(obj);
        }

        /// <summary>
        /// Deserialize from a XML-String.
        /// </summary>
        /// <param name="source">XML-String to deserialize.</param>
        /// <returns>A new MultiLangString object.</returns>
        public static MultiLangString XmlDeserialize(string source)
        {
            // Null or empty input returns null instead of throwing.
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }
            return XmlSerializerCache.Deserialize<MultiLangString>(source);
        }

        public static MultiLangString XmlDeserializeAndFillOthers(string source)
        {
            MultiLangString ret = XmlDeserialize(source);
            if (ret == null)
            {
                return null;
            }

            string d = ret.Default;
            if (string.IsNullOrEmpty(d))
            {
                d = ret.ToString();
            }

            if (string.IsNullOrEmpty(d))
            {
                return ret;
            }

            // Adds only the missing bracket: "Haus" gives "[Haus]", and "[Haus" gives "[Haus]".
            // Only empty languages receive this text.
            if (!d.StartsWith("["))
            {
                d = $"[{d}";
            }

            if (!d.EndsWith("]"))
            {
                d += "]";
            }

            foreach (LHLangs l in LangHelper.AllLanguages.Where(l => string.IsNullOrEmpty(ret[l])))
            {
                ret[l] = d;
            }

            return ret;
        }

        #endregion

        #region LangFunctions

        /// <summary>
        /// Verify and assign available defined MLS Components. 
        /// Otherwise the first component, which is not null.
        /// </summary>
        /// <param name="mls">MLS for verifying.</param>
        /// <param name="defaultmls">Assigns a default component to empty MLS-Components.
        /// If both are empty, returns a MLS object with the value ""</param>
        /// <returns>Copy a setting MultiLangString object.</returns>
        public static MultiLangString GetSetLanguages(MultiLangString mls, MultiLangString defaultmls)
        {
            string[] arr = new string[LangHelper.LangCount + 1];
            for (int i = 0; i < LangHelper.LangCount + 1; i++)
            {
                // Per slot, takes this object's text, then defaultmls's text, then "". Reads go
                // through the indexer, so store text is copied as well. The "" entries enter the
                // array directly and are not turned into null. The result has no LangDbEntry.
                arr[i] = mls != null && !string.IsNullOrEmpty(mls[i])
                    ? mls[i]
                    : defaultmls != null && !string.IsNullOrEmpty(defaultmls[i])
                        ? defaultmls[i]
                        : "";
            }
            return new MultiLangString(arr);
        }

        #endregion

        /// <summary>
        /// Get the Array-Index of a LHLangs (for the this[] property)
        /// </summary>
        /// <param name="language">LHLangs</param>
        /// <returns>Index</returns>
        public static int GetLangIndex(LHLangs language)
        {
            // Real languages start at enum value 1, so enum value n uses slot n-1. Default is an
            // alias for the main language.
            if (language == LHLangs.Default)
            {
                return (int)LangHelper.MainLang() - 1; // DE: 0=de
            }
            return (int)language - 1;
        }

        /// <summary>
        /// Get the Array-Index of a Language
        /// </summary>
        /// <param name="lang">LHLanguage as String.</param>
        /// <returns>Index</returns>
        public static int GetLangIndex(string lang)
        {
            return GetLangIndex(LHLang.LangFromString(lang));
        }

        #endregion

        #region Modify and Manipulate Content

        /// <summary>
        /// Verkürz Inhalt eines String-Formular
        /// </summary>
        /// <param name="length">Max. Länge</param> 
        public void Shorten(int length)
        {
            // Every two-letter id is shortened through Set, so each change raises an event.
            for (int index = 0; index < LangHelper.AllLanguagesTwoLetter.Length; index++)
            {
                Shorten(LangHelper.AllLanguagesTwoLetter[index], length);
            }
        }

        /// <summary>
        /// Shortens a single language component.
        /// </summary>
        /// <param name="languageId">Language for shortens.</param>
        /// <param name="length">Length-cut.</param>
        public void Shorten(string languageId, int length)
        {
            // Reads through Get, so store text and @APPNAME@ replacement are written back as plain
            // text. A negative length makes Substring throw.
            if (this.Get(languageId) != null && this.Get(languageId).Length > length)
            {
                Set(languageId, this.Get(languageId).Substring(0, length));
            }
        }

        /// <summary>
        /// Replaces a String with a replace string.
        /// </summary>
        /// <param name="search">String for search.</param>
        /// <param name="replace">String for replacing.</param>
        /// <returns>New MLString built up with replaced strings.</returns>
        public MultiLangString Replace(string search, string replace)
        {
            MultiLangString ret = new MultiLangString();
            for (int i = 0; i < LangArraySize; i++)
            {
                string s = _langs[i];
                if (s != null)
                {
                    // Writes straight into the array, so no events are raised. The copy has no
                    // LangDbEntry. A null or empty search string makes String.Replace throw.
                    ret._langs[i] = s.Replace(search, replace);
                }
            }
            return ret;
        }

        /// <summary>
        /// Removes all trailing occurrences of a set of characters.
        /// </summary>
        /// <param name="trimChars">Trim-Characters.</param>
        /// <returns>A <see cref="MultiLangString"/>. Trim-Characters already removed.</returns>
        public MultiLangString Trim(params char[] trimChars)
        {
            // Calling Trim() with no arguments passes an empty array, not null. string.Trim then
            // trims white space, and both ends are trimmed.
            trimChars = trimChars ?? new[] {'\r', '\n', ' ', '\t'};
            MultiLangString ret = new MultiLangString();
            for (int i = 0; i < LangArraySize; i++)
            {
                string s = _langs[i];
                if (s != null)
                {
                    ret._langs[i] = s.Trim(trimChars);
                }
            }
            return ret;
        }

        /// <summary>
        /// Removes and add postfix
        /// </summary>
        /// <param name="oldPostfix">old postfix</param>
        /// <param name="newPostfix">new postfix</param>
        /// <returns>A <see cref="MultiLangString"/> containing the new modified value</returns>
        public MultiLangString ChangePostfix(string oldPostfix, string newPostfix)
        {
            string[] ret = new string[LangArraySize];
            for (int i = 0; i < LangArraySize; i++)
            {
                string s = _langs[i];
                if (s != null)
                {
                    ret[i] = _langs[i];
                    if (ret[i] != EmptyIfIdenticalPlaceholder)
                    {
                        // For example, "Kunde (alt)" with "(alt)" and "(neu)" becomes "Kunde" and
                        // then "Kunde (neu)". An empty slot becomes just the new postfix.
                        if (!string.IsNullOrEmpty(oldPostfix) && ret[i].EndsWith(oldPostfix))
                        {
                            ret[i] = ret[i].Substring(0, ret[i].Length - oldPostfix.Length).Trim();
                        }

                        if (!string.IsNullOrEmpty(newPostfix) && !ret[i].EndsWith(newPostfix))
                        {
                            ret[i] = (ret[i] + " " + newPostfix).Trim();
                        }
                    }
                }
            }
            return new MultiLangString(ret);
        }

        /// <summary>
        /// Check if string-value matches MLS value (Or if it contains the value for default-text)
        /// </summary>
        /// <param name="value">string-value</param>
        /// <returns>true, if match</returns>
        public bool Match(string value)
        {
            return value == Default
                   || value == De
                   || value == En
                   || value == Fr
                   || value == Es
                   || value == Ru
                   || value == Ar
                   || value == Bg
                   || value == Cs
                   || value == Et
                   || value == Fi
                   || value == Hr
                   || value == Hu
                   || value == It
                   || value == Pl
                   || value == Pt
                   || value == Ja
                   || value == Sk
                   || value == Sl
                   || value == Tr
                   || value == Uk
                   || value == Zh
                   || value == Nl
                   || value == Da
                   || value == Hi
                   || value == Bs
                   || value == Sr
                   || value == Ro
                   || value == Hy;
        }

        /// <summary>
        /// Size of the internal language array.
        /// </summary>
        public static int LangArraySize
        {
            get { return LangHelper.LangCount + 1; }
        }

        /// <summary>
        /// Shared instance with an empty text in all languages.
        /// </summary>
        public static MultiLangString Empty
        {
            get
            {
                if (_empty != null)
                {
                    return _empty;
                }
                // Empty text turns into null, so every slot is unset. The instance is shared and
                // mutable, so a write through it is seen by every caller.
                _empty = new MultiLangString("", true);
                return _empty;
            }
        }
    }
    #endregion
}
