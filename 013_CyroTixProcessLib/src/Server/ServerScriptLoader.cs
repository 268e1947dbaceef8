using System.Collections.Concurrent;
using ZalroNor;
using ZalroNor.Loader;
using CyroTix.Framework.Unity;
using CyroTix.Process.Lib.Cache;
using CyroTix.Process.Lib.Packages;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Process.Lib.Server
{
    /// <summary>
    /// The server's script loader: the installation's scripts of scope Server (and Always), as
    /// <see cref="IProcessApi.LoadScripts"/> reads them from its data path for the calling session, compiled by the
    /// registered <see cref="ICompilerService"/>. The scripts read stay until <see cref="ClearCache"/>.
    /// </summary>
    public sealed class ServerScriptLoader : IScriptLoader
    {
        private readonly ConcurrentDictionary<string, ScriptCache> _scripts = new ConcurrentDictionary<string, ScriptCache>();

        /// <summary>
        /// The compiled script of the id, or null where the installation has no such script.
        /// </summary>
        public IExecutableScript GetCallable(string installId, string id)
        {
            var source = Scripts(installId).Load(id);
            return source == null ? null : UnityBase.Resolve<ICompilerService>().Compile(source);
        }

        /// <summary>
        /// The lowercased full names of the installation's scripts.
        /// </summary>
        public string[] ScriptList(string installId)
        {
            return Scripts(installId).ScriptList;
        }

        public void ClearCache()
        {
            _scripts.Clear();
        }

        private ScriptCache Scripts(string installId)
        {
            return _scripts.GetOrAdd(installId, id => CallableFactory.Call<IProcessApi>().LoadScripts(ScriptScope.Server));
        }
    }
}
