/*
 * Starts a sandbox process by type name plus extra arguments, returning a handle.
 */
namespace CyroTix.Server.Network.Lib.SandBox
{
    public interface ISandBoxRunner
    {
        ISandBoxRunnerHandle Start(string sandBoxProcessTypeName, string[] additionalArguments);
    }
}
