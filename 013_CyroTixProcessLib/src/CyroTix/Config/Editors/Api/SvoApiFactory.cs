/*
 * Builds the supervisor-option API functions for one installation and checks whether an editor's
 * arguments fit what those functions support. CreateDefinitions asks the configuration API for
 * every package's configuration model. It turns each editor brick of each model into an
 * SvoApiDefinition and returns them keyed by intern name. IsValidEditor is a separate check that
 * reports problems by throwing ArgumentException instead of returning a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.APIDefinition;
using ZalroNor.APIDefinition.Impl;
using ZalroNor.APIDefinitionFactory;
using CyroTix.Package.Server;
using CyroTix.Process.Lib.SVO;
using CyroTix.Server.Configuration.Lib.AppCommunication;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Config.Editors.Api {
    public sealed class SvoApiFactory : IApiDefinitionFactory {
        public IReadOnlyDictionary<string, IApiFunctionDefinition> CreateDefinitions(string installId) {
            using (new DebugWatch("SvoApiFactory.CreateDefinitions: " + installId)) {
                Dictionary<string, IApiFunctionDefinition> functionList = new Dictionary<string, IApiFunctionDefinition>();
                // Each entry pairs a package id (the key) with that package's model, and the key
                // becomes the package id of every definition built from it.
                var models = CallableFactory.Call<IConfigurationApi>().LoadConfigurationModels(installId);
                foreach (var package in models) {
                    foreach (SvoBrickInfo info in package.Value.GetEditorsForBrickDefinition()) {
                        var svoApiWrapper = new SvoApiDefinition(installId, package.Key, info);
                        // This uses the indexer, not Add, so if two editors produce the same
                        // intern name the later one replaces the earlier one instead of throwing.
                        functionList[svoApiWrapper.InternName] = svoApiWrapper;
                    }
                }
                return functionList;
            }
        }



        /// <summary>
        /// Returns at once when the editor has no argument list, without checking its target
        /// string. Otherwise the target string must be non-null and there may be at most one
        /// argument, of type Int32. For example, one string argument throws, while an empty
        /// argument array passes once the target string is set.
        /// </summary>
        public static void IsValidEditor(CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors.Editor editor, int packageId) {
            Type[] args = editor.Arguments?.Select(n => n.GetArgumentType()).ToArray();
            if (args == null) {
                return;
            }
            if (editor.TargetString == null) {
                throw new ArgumentException("unsupported type in editor found " + editor.GetType().FullName + " has an empty target string: " +
                                            editor.DisplayName + " from package: " + packageId);
            }
            if (args.Length > 1) {
                throw new ArgumentException("editor: " + editor.TargetString + "/" + editor.DisplayName + " has more than the one allowed argument");
            }

            foreach (Type type in args) {
                if (type != typeof(Int32)) {
                    throw new ArgumentException("unsupported type in editor found " + type.FullName + " on editor: " + editor.TargetString + "/" + editor.DisplayName);
                }
            }
        }
    }
}
