/*
 * Contract for building API function definitions for one install id, keyed by string.
 */
using System.Collections.Generic;
using ZalroNor.APIDefinition;

namespace ZalroNor.APIDefinitionFactory
{
    public interface IApiDefinitionFactory
    {
        IReadOnlyDictionary<string, IApiFunctionDefinition> CreateDefinitions(string installId);
    }
}
