/*
 * Scripts are handled per install id: this lists their ids, returns a callable for one id, and
 * offers a cache reset.
 */
using System;

namespace ZalroNor.Loader
{
    public interface IScriptLoader
    {
        IExecutableScript GetCallable(String installId, String id);
        String[] ScriptList(String installId);
        void ClearCache();
    }
}
