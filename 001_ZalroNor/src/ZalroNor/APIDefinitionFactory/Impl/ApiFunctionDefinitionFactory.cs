using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Unity;
using ZalroNor.APIDefinition;
using ZalroNor.APIDefinition.Impl;
using ZalroNor.Configuration;

namespace ZalroNor.APIDefinitionFactory.Impl
{
    /// <summary>
    /// Builds the definitions of the API functions listed in the registered brick table
    /// (IBrickTable.Apis): each brick name with the method of its API interface.
    /// </summary>
    public sealed class ApiFunctionDefinitionFactory : IApiDefinitionFactory
    {
        /// <summary>
        /// The brick table lists the same functions for every installation, so installId does not
        /// change the result. An interface or method that cannot be found is logged and left out.
        /// </summary>
        public IReadOnlyDictionary<string, IApiFunctionDefinition> CreateDefinitions(string installId)
        {
            var definitions = new Dictionary<string, IApiFunctionDefinition>();
            BrickApi[] apis = UnityBase.Resolve<IBrickTable>().Apis ?? new BrickApi[0];
            foreach (BrickApi api in apis)
            {
                Type apiType = Type.GetType(api.TypeName, false);
                if (apiType == null)
                {
                    LogWrapper.Write("api type not found: " + api.TypeName, LogCategories.Brick);
                    continue;
                }
                foreach (Tuple<string, string> brick in api.Bricks ?? new Tuple<string, string>[0])
                {
                    MethodInfo method = FindMethod(apiType, brick.Item2);
                    if (method == null)
                    {
                        LogWrapper.Write("api function not found: " + api.TypeName + "." + brick.Item2, LogCategories.Brick);
                        continue;
                    }
                    // A name listed twice keeps its last entry.
                    definitions[brick.Item1] = new ApiFunctionDefinition(brick.Item1, method);
                }
            }
            return definitions;
        }

        /// <summary>
        /// The public method of that name on the type or, for an interface, on the interfaces it
        /// extends.
        /// </summary>
        private static MethodInfo FindMethod(Type type, string name)
        {
            return new[] { type }.Concat(type.GetInterfaces())
                .SelectMany(t => t.GetMethods())
                .FirstOrDefault(m => m.Name == name);
        }
    }
}
