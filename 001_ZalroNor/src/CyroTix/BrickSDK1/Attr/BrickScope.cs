using System;

namespace CyroTix.BrickSDK1.Attr
{
    /// <summary>
    /// This is a flags enum, so values combine, for example Server | Gui = 0x06. None is 0, so
    /// HasFlag(None) is always true.
    /// </summary>
    [Flags]
    public enum BrickScope
    {
        /// <summary>
        /// corresponds to no brick scope set
        /// </summary>
        None   = 0x0,
        /// <summary>
        /// mobile compatible
        /// </summary>
        Mobile = 0x01,
        /// <summary>
        /// serverside compatible
        /// </summary>
        Server = 0x02,
        /// <summary>
        /// guicompatible
        /// </summary>
        Gui    = 0x04,
        /// <summary>
        /// no dependencies or brick must be invisible
        /// </summary>
        Always = 0x08,

        // Scopes the API definitions name (one bit each; names for the same scope share its value).
        Desktop = 0x10,
        Web = 0x20,
        Client = 0x40,
        Action = 0x80,
        Application = 0x100,
        ClusterLocal = 0x200,
        FormRule = 0x400,
        Global = 0x800,
        Method = 0x1000,
        Presenters = 0x2000,
        Report = 0x4000,
        Script = 0x8000,
        Session = 0x10000,
        SyntaxEditorOnly = 0x20000,
        Wave4Client = 0x40000,
        Wave4Server = 0x80000,
        BIZ = 0x100000,
        GLOBAL = Global,
        GUI = Gui,
        ServerSide = Server,
        Scripting = Script,
        /// <summary>
        /// no scope known (as None)
        /// </summary>
        Unknown = None,
        /// <summary>
        /// every scope
        /// </summary>
        All = Mobile | Server | Gui | Always | Desktop | Web | Client | Action | Application | ClusterLocal | FormRule | Global
              | Method | Presenters | Report | Script | Session | SyntaxEditorOnly | Wave4Client | Wave4Server | BIZ,
        ScopeAll = All,
        /// <summary>
        /// filter value: every scope
        /// </summary>
        AllInVerboseRun = All
    }
}
