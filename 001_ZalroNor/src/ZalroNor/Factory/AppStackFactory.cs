/*
 * Per-install registry of API function definitions. Instance caches one AppStackFactory per
 * install id. For each type in ApiFactoryTypes, an instance asks a factory resolved from the Unity
 * container by the type's name and caches the definitions it creates for that install. Resolve and
 * ApiFunctionList read those caches in a fixed type order, and ClearBrickDefinitions drops chosen
 * types so they are rebuilt on next use. Script lookups go to the IScriptLoader resolved at
 * construction.
 */
using ZalroNor.APIDefinition;
using ZalroNor.APIDefinitionFactory;
using ZalroNor.Error;
using ZalroNor.Loader;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Unity;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using FactoryDictionary = CyroTix.Framework.Collection.ThreadSafeDictionary<CyroTix.Toolkit.Enums.BrickFunctionTypes,
    ZalroNor.APIDefinitionFactory.IApiDefinitionFactory>;
using FactoryDefinitionDictionary =
    System.Collections.Generic.IReadOnlyDictionary<string, ZalroNor.APIDefinition.IApiFunctionDefinition>;
using SecurityToken = CyroTix.Framework.Session.SecurityToken;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace ZalroNor.Factory
{
    public sealed class AppStackFactory
    {
		/// <summary>
		/// Runs once before the class is first used, so the package resolver is registered before
		/// any factory or loader is touched.
		/// </summary>
		static AppStackFactory()
		{
			AppRuntimePackageLibResolver.RegisterResolver();
		}

        static readonly ThreadSafeDictionary<string, AppStackFactory> AppStackFactoryCache = 
            new ThreadSafeDictionary<string, AppStackFactory>();
        /// <summary>
        /// Shared by all installs, because a factory object is keyed by function type only.
        /// </summary>
        static readonly FactoryDictionary Factories = new FactoryDictionary();
        /// <summary>
        /// Order matters: Resolve returns the first match in this order, and ApiFunctionList
        /// concatenates in this order.
        /// </summary>
        static readonly BrickFunctionTypes[] ApiFactoryTypes = {
            // The factories the start registers (Bootstrapper: ApiFunction, Svo, Rule) come first.
            BrickFunctionTypes.ApiFunction,
            BrickFunctionTypes.Svo,
            BrickFunctionTypes.Rule,
            BrickFunctionTypes.ApiSpecificFunction,
            BrickFunctionTypes.ApiTypeFunction,
            BrickFunctionTypes.ApiDataMappingFunction,
            BrickFunctionTypes.SqlFunction,
            BrickFunctionTypes.UserBrick,
            BrickFunctionTypes.ExternBrick
        };
        readonly IScriptLoader _loader;
		/// <summary>
		/// Flattened list built by ApiFunctionList; null means it must be rebuilt.
		/// </summary>
		IApiFunctionDefinition[] _apiFunctionList;		

		/// <summary>
		/// Definitions for this install, one dictionary per function type, filled lazily by
		/// FactoryDefinition.
		/// </summary>
		readonly ThreadSafeDictionary<BrickFunctionTypes, FactoryDefinitionDictionary> _SeparateFactoryCaches = new ThreadSafeDictionary<BrickFunctionTypes, System.Collections.Generic.IReadOnlyDictionary<string, IApiFunctionDefinition>>();
        AppStackFactory(String installId)
        {
            InstallId = installId;
            _loader = UnityBase.Resolve<IScriptLoader>();

            if (_loader == null)
            {
                throw new NullReferenceException("no scriptloader registered");
            }
        }

        public string InstallId { get; private set; }

        public static void ClearFactories()
        {
            // Existing instances keep their own definition caches; only later Instance calls build
            // new AppStackFactory objects.
            AppStackFactoryCache.Clear();
            Factories.Clear();
        }

        public void ClearCache() {

            Loader.ClearCache();
            CallableFactory.Call<IWebCacheApi>().Refresh( CacheType.Other );

        }

        public IExecutableScript GetCallable(string id)
        {
            return Loader.GetCallable(this.InstallId, id);
        }

        IApiDefinitionFactory Factory(BrickFunctionTypes type)
        {
			return Factories.TryGetValueOrCreate( type, () => {
				try
				{
					// The container registration name is the enum member's name, for example
					// "Rule" for BrickFunctionTypes.Rule.
					var factory = UnityBase.Resolve<IApiDefinitionFactory>( type.ToString() );
					if( factory == null )
					{
						throw new ArgumentException( "factor type: " + type + " not found" );
					}

					return factory;
				}
				catch
				{
					// Any failure, including the missing-registration ArgumentException above,
					// becomes null, which FactoryDefinition treats as having no definitions.
					return null;
				}
			} );
        }

        FactoryDefinitionDictionary FactoryDefinition( BrickFunctionTypes type ) {

			return this._SeparateFactoryCaches.TryGetValueOrCreate( type, () => {

				IApiDefinitionFactory factory = this.Factory(type);
				if (factory == null) {
					// An empty dictionary keeps lookups in Resolve and ApiFunctionList working for
					// a type that has no factory.
					return new System.Collections.Generic.Dictionary<string, IApiFunctionDefinition>();
				}

				return factory.CreateDefinitions(this.InstallId);
            
			} );
        }

        public string[] ExistingScriptList()
        {
            return this.Loader.ScriptList(InstallId);
        }

        public void ClearBrickDefinitions( BrickFunctionTypes cacheType ) {

			foreach( BrickFunctionTypes factoryType in this._SeparateFactoryCaches.Keys.ToList() ) {
				// HasFlag is true when every bit of factoryType is set in cacheType. A combined
				// mask therefore clears several types at once, while a single type clears its own
				// entry plus any cached type whose bits lie inside it.
				if (cacheType.HasFlag(factoryType)) {
					_SeparateFactoryCaches.RemoveSafe( factoryType );
				}
			}

			// The flattened list is dropped as well, so ApiFunctionList rebuilds it from the
			// refreshed caches.
			this._apiFunctionList = null;
		}

        public IApiFunctionDefinition Resolve(string internName) {

            // Example: a name defined by both Svo and UserBrick resolves to the Svo definition,
            // because Svo is checked earlier.
            foreach (BrickFunctionTypes type in ApiFactoryTypes) {
                IApiFunctionDefinition func;
                if (FactoryDefinition(type).TryGetValue(internName, out func)) {
                    return func;
                }
            }

            return null;
        }

        public IScriptLoader Loader {
            get {
                return this._loader;
            }
        }

        public IApiFunctionDefinition[] ApiFunctionList {
            get {

                if( this._apiFunctionList != null ) {
                    return this._apiFunctionList;
                }

				List<IApiFunctionDefinition> list = new System.Collections.Generic.List<IApiFunctionDefinition>();

                foreach (BrickFunctionTypes type in ApiFactoryTypes) {

                    FactoryDefinitionDictionary dict = FactoryDefinition(type);

                    // A name defined in several types gives several entries. Types without a
                    // factory have empty dictionaries and are skipped.
                    if (dict != null && dict.Count > 0) {
                        list.AddRange(dict.Values);
                    }
                }

                this._apiFunctionList = list.ToArray();
                return this._apiFunctionList;

            } 
        }

        public IApiFunctionDefinition[] OnlyRealBricksApiFunctionList {
            get {

                FactoryDefinitionDictionary dict = FactoryDefinition(BrickFunctionTypes.ApiSpecificFunction);

                // Reads only the ApiSpecificFunction cache, not _apiFunctionList.
                return dict.Values.ToArray();
            }
        }

        public static AppStackFactory Instance(string installId = null)
        {    
            // Without an id, the current thread's security token decides which install's factory
            // is returned.
            installId = installId ?? SecurityToken.FromThread().InstallId;

            return AppStackFactoryCache.TryGetValueOrCreate(installId, () => {
                return new AppStackFactory(installId);    
            });
        }

        public static AppStackFactory Instance(SecurityToken securityToken, string installId = null)
        {
            installId = installId ?? SecurityToken.FromThread().InstallId;
            return Instance(installId);
        }

    }
}
