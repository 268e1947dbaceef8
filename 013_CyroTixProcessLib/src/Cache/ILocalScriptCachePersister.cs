/*
 * Saves a ScriptCache and loads one back by install id.
 */
namespace CyroTix.Process.Lib.Cache
{
    public interface ILocalScriptCachePersister
    {
        void Persist(ScriptCache cache);

        ScriptCache Load(string installId);
    }
}
