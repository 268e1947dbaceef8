/*
 * Builds and caches brick definitions from API function definitions, keeping one factory per
 * install id read from the calling thread's security token. ResolveDefinition and AllDefinitions
 * fetch functions from that install's AppStackFactory and wrap them in LightWeightBrickDefinition
 * objects. Those wrappers get their full definitions from CreateDefinition on first use.
 * CreateDefinition copies a BrickDefinitionAttribute when the function carries one and otherwise
 * applies fixed defaults.
 */
using System.Linq;
using ZalroNor;
using ZalroNor.APIDefinition;
using ZalroNor.Factory;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Process.Lib.Language.Impl;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Process.Lib.Brick
{
    public sealed class BrickDefinitionFactory
    {
        /// <summary>
        /// ClearFactories empties this map, so later Instance calls start new factories with empty
        /// caches.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, BrickDefinitionFactory> FactoriesList =
            new ThreadSafeDictionary<string, BrickDefinitionFactory>();

        /// <summary>
        /// Cache 
        /// </summary>
        private readonly ThreadSafeDictionary<string, LightWeightBrickDefinition> _definitions =
            new ThreadSafeDictionary<string, LightWeightBrickDefinition>();

        /// <summary>
        /// Cache all definitions
        /// </summary>
        private LightWeightBrickDefinition[] _allDefinitions;
        /// <summary>
        /// Serializes the lazy build of the array in AllDefinitions.
        /// </summary>
        private readonly object _allDefinitionLock = new object();

        private readonly string _installId;

        internal BrickDefinitionFactory(string installId)
        {
            _installId = installId;
        }

        /// <summary>
        /// Reset factory
        /// </summary>
        public static void ClearFactories()
        {
            FactoriesList.Clear();
        }

        /// <summary>
        /// Get instance of the the brickdefinition factory
        /// </summary>
        public static BrickDefinitionFactory Instance()
        {
            // A token without an install id maps to the empty-string key, so all such threads
            // share one factory.
            var installId = SecurityToken.FromThread().InstallId ?? "";
            return FactoriesList.TryGetValueOrCreate(installId, () => new BrickDefinitionFactory(installId));
        }

        public static IBrickDefinition CreateDefinition(IApiFunctionDefinition apiFunction)
        {
            // create brick definition for this api function
            int argCount = 0;
            // A first parameter whose full type name matches IAppContext's counts as one intern
            // argument: (IAppContext ctx, int x) gives 1, while (int x) gives 0. Only the fallback
            // definition below uses this count.
            if ((apiFunction.Parameter.Length > 0)
            && (apiFunction.Parameter[0].ParameterType.FullName == typeof(global::ZalroNor.Context.IAppContext).FullName))
            {
                argCount = 1;
            }

            var attributes = apiFunction.CustomAttributes;
            var custAttr = attributes == null || attributes.Length == 0
                ? null
                : apiFunction.CustomAttributes.OfType<BrickDefinitionAttribute>().FirstOrDefault();

            if (custAttr != null)
            {
                // With no scope set and the old network API in use, the attribute object itself is
                // widened to every scope before the definition copies it.
                if (custAttr.Scope == BrickScope.None && CallableFactory.Call<IAdminApi>().IsUsingOldNetworkApi())
                {
                    custAttr.Scope = (BrickScope.Mobile | BrickScope.Server | BrickScope.Gui | BrickScope.Always);
                }
                return new Impl.BrickDefinition(apiFunction, custAttr);
            }
            // Fallback without the attribute: Coding category, the generic API-function control,
            // every scope, all context-use flags, and deletable.
            return new Impl.BrickDefinition
            {
                Categories = new[] { "Coding" },
                DisplayName = apiFunction.DisplayName,
                UIElement = ZalroNor.Attr.BrickUiControl.CmdAPIFunction,
                Icon = "default",
                FunctionDefinition = apiFunction,
                Description = apiFunction.Description,
                InternName = apiFunction.InternName,
                InternArgumentCount = argCount,
                IsDeleteable = true,
                InitFunction = apiFunction.InitFunction,
                Scope = (BrickScope.Mobile | BrickScope.Server | BrickScope.Gui | BrickScope.Always),
                ContextUse = ContextUseFlag.None | ContextUseFlag.Readonly | ContextUseFlag.Change
            };
        }

        /// <summary>
        /// Empty cache
        /// </summary>
        public void EmptyCache(Toolkit.Enums.BrickFunctionTypes cacheType = Toolkit.Enums.BrickFunctionTypes.All)
        {
            // A client also empties the server-side cache. The local caches below are dropped
            // whole, whatever cacheType is.
            if (CallableFactory.IsClient)
            {
                CallableFactory.Call<IBrickDefinitionFactoryApi>().EmptyCache(cacheType);
            }
            AppStackFactory.Instance(_installId).ClearBrickDefinitions(cacheType);
            _allDefinitions = null;
            _definitions.Clear();
        }

        public IBrickDefinition ResolveDefinition(string internName)
        {
            // resolve a definition by it's intern name
            if (string.IsNullOrEmpty(internName))
            {
                return null;
            }

            // Alias that resolves disable-switch as the BaseApiDefinition_Disable function.
            if (internName == "disable-switch")
            {
                internName = "BaseApiDefinition_Disable";
            }

            var ldef = _definitions.TryGetValueOrCreate(internName, () =>
            {
                var apiFunction = AppStackFactory.Instance(_installId).Resolve(internName);
                // An unknown name yields no wrapper, and the method then returns null.
                if (apiFunction == null)
                {
                    return null;
                }
                return new LightWeightBrickDefinition(apiFunction);
            });
            return ldef?.Definition;
        }

        public LightWeightBrickDefinition[] AllDefinitions()
        {
            lock (_allDefinitionLock)
            {
                // The array is built only once the app stack lists at least one function. Until
                // then null is returned and the build is retried on each call. These wrappers are
                // separate from the ones in _definitions.
                if (_allDefinitions == null && AppStackFactory.Instance(_installId) != null
                                            && AppStackFactory.Instance(_installId).ApiFunctionList != null
                                            && AppStackFactory.Instance(_installId).ApiFunctionList.Any())
                {
                    _allDefinitions = AppStackFactory.Instance(_installId).ApiFunctionList
                        .Select(x => new LightWeightBrickDefinition(x))
                        .ToArray();
                }
                return _allDefinitions;
            }
        }
    }
}
