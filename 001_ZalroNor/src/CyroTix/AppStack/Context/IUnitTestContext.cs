using ZalroNor.Context;
using System;
using System.Collections.Generic;

namespace CyroTix.AppStack.Context
{
    /// <summary>
    /// this must be togglable.. so the context resolvers differ from normal context
    /// </summary>
    public interface IUnitTestContext : IAppContext
    {
        /// <summary>
        /// These are values given without names and values given by name.
        /// </summary>
        List<String> UnnamedValues { get; }
        Dictionary<String, Object> NamedValues { get; }
    }
}
