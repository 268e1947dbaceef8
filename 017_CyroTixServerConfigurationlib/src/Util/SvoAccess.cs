/*
 * Provides typed read access to per-package configuration values and buffers edits to the stored
 * string values of one install. SvoAccessManager.Instance keeps one manager per install id and
 * builds one SvoAccess per package from the configuration models the configuration API returns.
 * Each SvoAccess indexes its package's editors by DbTargetString and resolves a target and
 * optional row index to an editor, which yields the value. Separately, the manager holds a lazily
 * loaded language-to-target-to-string buffer that the static editor helpers read and change. Save
 * sends the buffered changes and deletions to the server, drops the related caches and then
 * reloads the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Colors;
using CyroTix.Framework.Session;
#pragma warning disable 1591

namespace CyroTix.Server.Configuration.Lib.Util
{

    /// <summary>
    /// Read access for one package of one install, with its editors looked up by database target
    /// key.
    /// </summary>
    public class SvoAccess : IComparable<SvoAccess>
    {
        private SvoAccessManager _manager;

        public string InstallId { get; set; }
        public int PackageId { get; private set; }

        /// <summary>
        /// The manager's indexer compares this with the calling thread's token state and builds a
        /// new instance when the two differ.
        /// </summary>
        public bool BuildWithSecurityToken { get; private set; }

        /// <summary>
        /// Keyed by DbTargetString; when two editors share a key, the first one enumerated is kept
        /// and later ones are skipped.
        /// </summary>
        private readonly Dictionary<string, Editor> _editorsForPackage = new Dictionary<string, Editor>();
        
        internal SvoAccess(string installId, int packageId, SvoAccessManager manager, DynamicConfigurationModel configurationModel)
        {
            _manager = manager;
            InstallId = installId;
            PackageId = packageId;

            var securityToken = SecurityToken.FromThread();
            BuildWithSecurityToken = securityToken != null;
            this.PrepareEditors(packageId, configurationModel);
        }
        
        private void PrepareEditors(int packageId, DynamicConfigurationModel configurationModel)
        {
            var editors = DynamicConfigurationModel.GetEditors(configurationModel.Nodes, packageId);
            string doubles = "";
            foreach (var editor in editors)
            {
                // Editors get their package id stamped before indexing so that their later reads
                // and defaults use this package.
                editor.PackageId = packageId;
                if (this._editorsForPackage.ContainsKey(editor.DbTargetString))
                {
                    doubles += editor.TargetString +"\n\r";
                }
                else
                {
                    this._editorsForPackage.Add(editor.DbTargetString, editor);
                }
            }

        }
        
        /// <summary>
        /// A null argument or a different InstallId gives -1 in both directions, so only instances
        /// of the same install are really ordered, by PackageId; for example, package 2 compared
        /// with package 5 gives a negative result.
        /// </summary>
        public virtual int CompareTo(SvoAccess other)
        {
            if (other == null)
            {
                return -1;
            }
            if (this.InstallId != other.InstallId)
            {
                return -1;
            }
            return this.PackageId.CompareTo(other.PackageId);
        }

        public List<Editor> GetEditors()
        {
            // Returns a new list each call, so callers can change the list without touching the
            // lookup dictionary.
            return _editorsForPackage.Values.ToList();
        }

        // API
        
        public TermEntry TermEntry(string target, LHLangs lang, int index, TermEntry defaultValue = null)
        {
            // The int-index overloads only turn the index into text, so index 3 reads exactly what
            // "3" reads.
            return this.TypedEntry(target, lang, index.ToString(), defaultValue);
        }
        public TermEntry TermEntry(string target, LHLangs lang = LHLangs.Default, string index = null, TermEntry defaultValue = null)
        {
            return this.TypedEntry(target, lang, index, defaultValue);
        }
        public string StringEntry(string target, LHLangs lang, int index, string defaultValue = null)
        {
            return this.TypedEntry(target, lang, index.ToString(), defaultValue);
        }
        public string StringEntry(string target, LHLangs lang = LHLangs.Default, string index = null, string defaultValue = null)
        {
            return this.TypedEntry(target, lang, index, defaultValue);
        }
        /// <summary>
        /// Non-text value types are always read with LHLangs.Default and leave language resolution
        /// to the editor.
        /// </summary>
        public int IntEntry(string target, int index, int defaultValue = 0)
        {
            return this.TypedEntry(target, LHLangs.Default, index.ToString(), defaultValue);
        }
        public int IntEntry(string target, string index = null, int defaultValue = 0)
        {
            return this.TypedEntry(target, LHLangs.Default, index, defaultValue);
        }
        public double DoubleEntry(string target, int index, double defaultValue = 0)
        {
            return this.TypedEntry(target, LHLangs.Default, index.ToString(), defaultValue);
        }
        public double DoubleEntry(string target, string index = null, double defaultValue = 0)
        {
            return this.TypedEntry(target, LHLangs.Default, index, defaultValue);
        }
        public bool BoolEntry(string target, int index, bool defaultValue = false)
        {
            return this.TypedEntry(target, LHLangs.Default, index.ToString(), defaultValue);
        }
        public bool BoolEntry(string target, string index = null, bool defaultValue = false)
        {
            return this.TypedEntry(target, LHLangs.Default, index, defaultValue);
        }
        public DateTime DateEntry(string target, int index, DateTime defaultValue = new DateTime())
        {
            return this.TypedEntry(target, LHLangs.Default, index.ToString(), defaultValue);
        }
        public DateTime DateEntry(string target, string index = null, DateTime defaultValue = new DateTime())
        {
            return this.TypedEntry(target, LHLangs.Default, index, defaultValue);
        }
        public ColorWrapper ColorEntry(string target, int index, ColorWrapper defaultValue = null)
        {
            return this.TypedEntry(target, LHLangs.Default, index.ToString(), defaultValue);
        }
        public ColorWrapper ColorEntry(string target, string index = null, ColorWrapper defaultValue = null)
        {
            return this.TypedEntry(target, LHLangs.Default, index, defaultValue);
        }
        public object ObjectEntry(string target, LHLangs lang = LHLangs.Default, string index = null, object defaultValue = null)
        {
            return this.TypedEntry(target, lang, index, defaultValue);
        }
        /// <summary>
        /// Uses the same lookup order as GetEditorAndValue: the raw target key, then the indexed or
        /// package-prefixed key, then row "0" of the table. It lacks the rule that turns a '#'
        /// target without an index into row "0".
        /// </summary>
        public bool Exists(string targetString, string index = null)
        {
            string dbTargetForIndex = targetString;
            if (!string.IsNullOrEmpty(index))
            {
                dbTargetForIndex = Table.MakeTableTargetString(targetString, index, this.PackageId);
            }
            else
            {
                // Without an index the key is prefixed with the package id; package 5 and target
                // "A/B" give "5/A/B".
                dbTargetForIndex = this.PackageId + "/" + dbTargetForIndex;
            }

            Editor editor = null;
            if (_editorsForPackage.ContainsKey(targetString))
            {
                editor = this._editorsForPackage[targetString];
            }
            else if (_editorsForPackage.ContainsKey(dbTargetForIndex))
            {
                editor = this._editorsForPackage[dbTargetForIndex];
            }
            else if (!this._editorsForPackage.ContainsKey(dbTargetForIndex) && index != null)
            {
                // now with default
                dbTargetForIndex = Table.MakeTableTargetString(targetString, "0", this.PackageId);

                if (!_editorsForPackage.ContainsKey(dbTargetForIndex))
                {
                    return false;
                }
                editor = this._editorsForPackage[dbTargetForIndex];

            }

            if (editor != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null raw value returns defaultValue. A non-null value is cast straight to T, so a
        /// boxed value of another type, such as a long read through IntEntry, throws
        /// InvalidCastException.
        /// </summary>
        private T TypedEntry<T>(string target, LHLangs lang = LHLangs.Default, string index = null, T defaultValue = default(T))
        {
           var r = this.UntypedEntry(target, lang, index);
           if (r != null)
           {
               return (T)r;
           }
           return defaultValue;
        }

        private object UntypedEntry(string targetString, LHLangs lang = LHLangs.Default, string index = null)
        {
            // Null when no editor matches, which makes the typed readers fall back to their
            // defaults.
            return this.GetEditorAndValue(targetString, lang, index)?.ReturnValue;
        }

        /// <summary>
        /// Returns the matched editor together with its current value, or null when no editor
        /// matches the target in any of the three key forms.
        /// </summary>
        public SvoValueWrapper GetEditorAndValue(string targetString, LHLangs lang = LHLangs.Default, string index = null)
        {
            //  in case of Table using the configuration model based defaultcallback: there was no explicit definition
            if (targetString.Contains('#') && string.IsNullOrEmpty(index))
            {
                // A '#' target with no index is read as row "0" of its table.
                index = "0";
            }

            string dbTargetForIndex = targetString; 
            if (!string.IsNullOrEmpty(index))
            {
                dbTargetForIndex = Table.MakeTableTargetString(targetString, index, this.PackageId);
            }
            else
            {
                dbTargetForIndex = this.PackageId + "/" + dbTargetForIndex;
            }

            Editor editor = null;
            if (this._editorsForPackage.ContainsKey(targetString))
            {
                editor = this._editorsForPackage[targetString];
            }
            else if (this._editorsForPackage.ContainsKey(dbTargetForIndex))
            {
                editor = this._editorsForPackage[dbTargetForIndex];
            }
            else if (!this._editorsForPackage.ContainsKey(dbTargetForIndex) && index != null)
            {
                // now with default
                dbTargetForIndex = Table.MakeTableTargetString(targetString, "0", this.PackageId);

                if (!_editorsForPackage.ContainsKey(dbTargetForIndex))
                {
                    return null;
                }

                editor = this._editorsForPackage[dbTargetForIndex];
            }

            if (editor == null)
            {
                return null;
            }
            // The value is read for this instance's install and the requested language; the editor
            // decides how it is resolved and converted.
            var baseValue = editor.GetValue(InstallId, lang);

            return new SvoValueWrapper(editor, baseValue);


        }
    }

    /// <summary>
    ///   all configurations keeps in a SvoTree model structure and the loaded database content
    ///   which is a dictionary of string keys mapping  a string value of 
    ///   langauge id   -  n/a    the Key MyTargetString
    ///   langauge id   -  n/a    the Key MyTargetString<#idx>:<#0>
    ///   langauge id   -  n/a    the Key MyTargetString<#idx>:<#1>
    /// 
    /// SvoAccessManager takes care of accessing it
    /// in client it uses configuration client api
    /// in server it uses configuration server api
    /// 
    /// There will be one instance per InstallId
    /// when in SecurityToken Thread set
    /// there will be a special instance per InstallId 
    /// having all configuration values used in software build under check
    /// </summary>
    public class SvoAccessManager
    {
        /// <summary>
        /// Package id constant 0.
        /// </summary>
        public const int SystemSvo = 0;

         /// <summary>
         /// Per-package access objects. They are filled at construction, created on demand by the
         /// indexer and emptied by Clear.
         /// </summary>
         private readonly ThreadSafeDictionary<int, SvoAccess> _svoAccessPackageInstances =  new ThreadSafeDictionary<int, SvoAccess>();
        /// <summary>
        /// Buffer of stored strings by language and then by target key. Null means not loaded yet;
        /// every accessor loads it first.
        /// </summary>
        private Dictionary<LHLangs, Dictionary<string, string>> _localValues = null;
        private readonly string _installId;

        /// <summary>
        /// Target keys deleted since the last Save. They are passed to FindChangesAndSave and then
        /// cleared.
        /// </summary>
        private List<string> _deleteList = new List<string>();

        /// <summary>
        /// Process-wide cache of one manager per install id, guarded by a lock in Instance.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, SvoAccessManager> SvoAccessManagers = new ThreadSafeDictionary<string, SvoAccessManager>();

        private SvoAccessManager(string installId)
        {
            this._installId = installId;
            // Builds an access object for every package the configuration API reports for this
            // install.
            this.MakeAllSvoAccessInstances(installId);
       }

        private void MakeAllSvoAccessInstances(string installId)
        {
            var modelsDict = CallableFactory.Call<AppCommunication.IConfigurationApi>().LoadConfigurationModels(installId);

            foreach (var packageId in modelsDict.Keys)
            {
                var configurationModel = modelsDict[packageId];
                this._svoAccessPackageInstances.Add(packageId, new SvoAccess(this._installId, packageId, this, configurationModel));
            }
        }

        /// <summary>
        /// A null installId falls back to the thread's security token. The result is null when
        /// there is no token or the token has no install id.
        /// </summary>
        public static SvoAccessManager Instance(string installId = null)
        {
            if (installId == null)
            {
                var securityToken = SecurityToken.FromThread();

                if (securityToken == null || securityToken.InstallId == null)
                {
                    return null;
                }
                installId = securityToken.InstallId;
            }

            // Check and create run under one lock so that concurrent callers for one install get
            // the same manager. The constructor's server load runs while the lock is held.
            lock(SvoAccessManagers)
            {
                if (SvoAccessManagers.ContainsKey(installId))
                {
                    return SvoAccessManagers[installId];
                }
                  SvoAccessManagers[installId] = new SvoAccessManager(installId);

                return SvoAccessManagers[installId];
            }
            
        }

        /// <summary>
        /// Creates a missing package instance on demand. It also replaces a cached one whose token
        /// state differs from the current thread's, so instances built with and without a token are
        /// never mixed.
        /// </summary>
        public SvoAccess this[int packageId]
        {
            get
            {
                var securityToken = SecurityToken.FromThread();
                bool buildWithSecurityToken = securityToken != null;

                var exists = this._svoAccessPackageInstances.TryGetValueOrCreate(packageId, 
                    () =>
                        {
                        var modelsDict = CallableFactory.Call<AppCommunication.IConfigurationApi>().LoadConfigurationModels(_installId);
                        return new SvoAccess(_installId, packageId, this, modelsDict[packageId]);
                        });

                if (exists.BuildWithSecurityToken != buildWithSecurityToken)
                {
                    // Rebuilding loads the models again and overwrites the cached entry, so later
                    // callers with this token state reuse the new instance.
                    var modelsDict = CallableFactory.Call<AppCommunication.IConfigurationApi>().LoadConfigurationModels(_installId);
                    var svoAccess = new SvoAccess(this._installId, packageId, this, modelsDict[packageId]);
                    this._svoAccessPackageInstances[packageId] = svoAccess;
                    return svoAccess;
                }

                return exists;
            }

            // Replaces the cached instance without checking its install or token state.
            set
            {
                this._svoAccessPackageInstances[packageId] = value;
            }
        }

        #region LocalValues

        /// <summary>
        /// Default is first resolved to the install's main language. When the target is missing in
        /// a specific language, the main language's value is returned instead. When the language
        /// has no dictionary at all, null is returned without that fallback.
        /// </summary>
        internal string GetSvoStringFromCollection(string target, LHLangs lang)
        {
            if (_localValues == null)
            {
                _localValues = LoadFromServer(_installId);
            }

            lang = (lang == LHLangs.Default) ? CallableFactory.Call<IAdminApi>().GetMainLanguage(_installId) : lang;
            if (lang == LHLangs.Default)
            {
                // Reached only when the install's main language itself comes back as Default.
                throw new ArgumentException("language should be specific and not queried with default");

            }

            if (!_localValues.TryGetValue(lang, out var dictForLocale))
            {
                return null;
            }

            if (!dictForLocale.TryGetValue(target, out var baseValue))
            {
                LHLangs mainLang = CallableFactory.Call<IAdminApi>().GetMainLanguage(_installId);

                // The lookup already failed in the main language, so there is nothing left to fall
                // back to.
                if (mainLang == lang)
                {
                    return null;
                }

                if (!_localValues.TryGetValue(mainLang, out dictForLocale))
                {
                    return null;
                }

                if (!dictForLocale.TryGetValue(target, out baseValue))
                {
                    return null;
                }
            }

            return baseValue;
        }

        /// <summary>
        /// Changes only the in-memory buffer; nothing reaches the server until Save. Default is
        /// resolved through LangHelper.MainLang(), not the install's admin API as in the getter.
        /// </summary>
        private  void SetSvoStringInCollection(string target, string value, LHLangs lang)
        {
            if (_localValues == null)
            {
                _localValues = LoadFromServer(_installId);
            }

            lang = (lang == LHLangs.Default) ? LangHelper.MainLang() : lang;
            if (lang == LHLangs.Default)
            {
                throw new ArgumentException("language should be specific and not queried with default");
            }

            // A language not loaded from the server gets an empty dictionary, created on first
            // write.
            if (!_localValues.TryGetValue(lang, out var dictForLocale))
            {
                dictForLocale = new Dictionary<string, string>();
                _localValues.Add(lang, dictForLocale);
            }

            dictForLocale[target] = value;
        }

        /// <summary>
        /// Removes the target from every LHLangs value's dictionary, creating empty ones for
        /// languages not present, and records the key for deletion on Save.
        /// </summary>
        private  void DeleteSvoStringInCollection(string target)
        {
            if (_localValues == null)
            {
                _localValues = LoadFromServer(_installId);
            }

            foreach (LHLangs lang in Enum.GetValues(typeof(LHLangs)))
            {
                if (!_localValues.TryGetValue(lang, out var dictForLocale))
                {
                    dictForLocale = new Dictionary<string, string>();
                    _localValues.Add(lang, dictForLocale);
                }

                dictForLocale.Remove(target);
            }

            this._deleteList.Add(target);
        }

        /// <summary>
        /// A null stored value means the editor's default value is used. The manager is the one
        /// for installId, or the thread's token install when installId is null.
        /// </summary>
        public static T GetValueForEditor<T>(string installId, Editor editor, LHLangs lang = LHLangs.Default)
        {
            // Both the editor and its database key are required; either being null gives an
            // ArgumentException.
            if (editor == null || editor.DbTargetString == null)
            {
                throw new ArgumentException();
            }

            string target = editor.DbTargetString;
            // Needs an installId or a thread token that carries one, because Instance returns null
            // otherwise.
            string value = Instance(installId).GetSvoStringFromCollection(target, lang);
            if (value == null)
            {
                // With no stored string in the language or the main-language fallback, the
                // editor's default is returned, cast to T.
                return (T) editor.ReadDefaultValue(editor.PackageId, lang, installId);
            }

            // Stored strings are turned into typed values by the editor's converter, with the
            // editor's own package id.
            return (T) editor.ConverterFromValueType.ValueFromPersistor(value, editor.PackageId, lang, installId);
        }



        /// <summary>
        /// Returns false and buffers nothing when the value equals the effective current value,
        /// which may be a main-language fallback. Nothing is persisted until Save. The manager is the
        /// one for installId, or the thread's token install when installId is null.
        /// </summary>
        public static bool SetValueForEditor(Editor editor, string value, LHLangs lang = LHLangs.Default, string installId = null)
        {
            if (editor == null || editor.DbTargetString == null)
            {
                throw new ArgumentException();
            }

            string target = editor.DbTargetString;
            string oldvalue = Instance(installId).GetSvoStringFromCollection(target, lang);
            // Comparison is by string value, so setting null where nothing is stored also returns
            // false.
            if (value == oldvalue)
            {
                return false;
            }


            // Instance returns the same cached manager as the read above, so the write goes into
            // the buffer just compared.
            Instance(installId).SetSvoStringInCollection(target, value, lang);
            return true;


        }

        public static void DeleteValueForEditor(string installId, Editor editor)
        {
            if (editor == null || editor.DbTargetString == null)
            {
                throw new ArgumentException();
            }

            string target = editor.DbTargetString;
            Instance(installId).DeleteSvoStringInCollection(target);

        }

        /// <summary>
        /// Does nothing when the buffer was never loaded. Otherwise it persists, clears the delete
        /// list, drops cached Load results and the client and server manager caches, updates the
        /// stored definition-database hash and finally reloads through Clear.
        /// </summary>
        public void Save()
        {
            if (this._localValues == null)
            {
                return;
            }

            // Sends the whole buffer along with the delete list; the server side works out which
            // entries changed.
            CallableFactory.Call<AppCommunication.IConfigurationApi>().FindChangesAndSave(this._installId, this._localValues, this._deleteList);
            _deleteList.Clear();

            // Cached Load results are cleared before the reload in Clear, so the reload sees the
            // values just saved.
            CallableFactory.ClearCache(typeof(AppCommunication.IConfigurationApi), "Load", true);

            AppCommunicationClientWrapper.GetCaller<AppCommunication.IConfigurationClientApi>().ClearSvoAccessManagerCache(_installId);

            CallableFactory.Call<AppCommunication.IConfigurationApi>().ClearSvoAccessManagerCache(_installId);

            // update defdb hash
            var hash = CallableFactory.Call<IAdminApi>().GetDefDbFileHash(this._installId);
            CallableFactory.Call<IAdminApi>().SetInstallIdInfoDefDbHash(_installId, hash);

            this.Clear();
        }

        /// <summary>
        /// Drops all package instances, which the indexer then rebuilds on demand, and reloads the
        /// buffer at once, so it is loaded again once this returns.
        /// </summary>
        public void Clear()
        {
            this._localValues = null;
            this._svoAccessPackageInstances.Clear();
            // Cached Load results are cleared here as well, so a Clear without Save also reads
            // fresh server data.
            CallableFactory.ClearCache(typeof(AppCommunication.IConfigurationApi), "Load", true);
            this._localValues = LoadFromServer(_installId);
        }

        /// <summary>
        /// Copies each language's entries into new dictionaries, so edits to the buffer do not
        /// change the collection returned by Load.
        /// </summary>
        private static Dictionary<LHLangs, Dictionary<string, string>> LoadFromServer(string installId)
        {
            var localvaluesCollection = CallableFactory.Call<AppCommunication.IConfigurationApi>().Load(installId, CyroTix.Server.Network.Lib.Dispatcher.CallSource.Server);
            Dictionary<LHLangs, Dictionary<string, string>> copy = new Dictionary<LHLangs, Dictionary<string, string>>();
            foreach (var lang in localvaluesCollection.Keys)
            {
                copy[lang] = localvaluesCollection[lang].ToDictionary(x => x.Key, y => y.Value);
            }

            return copy;
        }

        /// <summary>
        /// For every editor of every package, stores the editor's translation for newLang when one
        /// is produced, then saves and unloads the buffer.
        /// </summary>
        public static void CheckAndCorrectLangsEntries(string installId, LHLangs newLang)
        {
            SvoAccessManager sam = SvoAccessManager.Instance(installId);
            // A manager whose instances were dropped by Clear is filled again here, because the
            // loop below reads the cached instances directly.
            if (sam._svoAccessPackageInstances.Count == 0)
            {
                sam.MakeAllSvoAccessInstances(installId);
            }

            foreach (var svoAccess in sam._svoAccessPackageInstances.Values)
            {
                var allEditors = svoAccess.GetEditors();

                foreach (var editor in allEditors)
                {
                    var translated  = editor.TranslateToNewLanguage(installId, newLang);
                    if (!string.IsNullOrEmpty(translated))
                    {
                        // Goes through the shared setter, so a translation equal to the current
                        // effective value is not buffered. The explicit installId keeps the
                        // thread's token out of manager selection.
                        SvoAccessManager.SetValueForEditor(editor, translated, newLang, installId);
                    }
                }
            }
            sam.Save();
            // Save has already reloaded the buffer; setting it to null makes the next access load
            // it from the server again.
            sam._localValues = null;

        }

        #endregion

    }
}
