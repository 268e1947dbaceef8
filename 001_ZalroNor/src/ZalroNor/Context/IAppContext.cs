using CyroTix.Toolkit.Consts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroNor.Context
{
    /// <summary>
    /// Side says where an added context entry applies. Server is 0, which also makes it the default
    /// of Add.
    /// </summary>
    public enum Side
    { 
        Server,
        ServerAndClient,
        Client,
        Both = ServerAndClient,
    }

    // IAppContext holds a specific set of data about the appstack's
    // user interface model, user roles, client environment and
    // persistent configuration
    // Use AppContextBuilder members to instantiate an appcontext

    /// <summary>
    /// type is reflected on wave client to server transport
    /// if transported, the context must be serializable
    /// </summary>
    public interface IAppContext
    {
        /// <summary>
        /// sets and overrides object obtained from id
        /// </summary>
        void Set(RuleArgNames id, object value);
        /// <summary>
        /// adds another object and obtains the id
        /// </summary>
        void Add(object target, RuleArgNames id, Side side = Side.Server);
        /// <summary>
        /// returns object from id
        /// </summary>

        object Find(RuleArgNames id);
        /// <summary>
        /// returns object from id and indicates result (true,false)
        /// </summary>
        object Find(RuleArgNames id, out bool found);

        /// <summary>
        /// This is the typed form of Find, keyed by the same argument names.
        /// </summary>
        T Find<T>(RuleArgNames name);
        /// <summary>
        /// includes another context into this
        /// </summary>
        void Include(IAppContext addon);

        /// <summary>
        /// This searches the included contexts for one of the given type. It returns false when
        /// none matches.
        /// </summary>
        bool TryFindSubContext(Type type, out IAppContext context);
        /// <summary>
        /// take context but remove some elements
        /// </summary>
        IAppContext BuildAndRemove(params RuleArgNames[] ids);

        /// <summary>
        /// These are the contexts that were added with Include.
        /// </summary>
        IEnumerable<IAppContext> AddOns { get; }

        /// <summary>
        /// These are the argument names currently held by this context.
        /// </summary>
        IEnumerable<RuleArgNames> Keys { get; }

        /// <summary>
        /// This fills a set owned by the caller. Because it is a SortedSet, the key names come out
        /// unique and ordered.
        /// </summary>
        void GetKeyDump(SortedSet<string> dumpSet, string prefix = "");
    }
}
