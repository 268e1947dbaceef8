/*
 * Contract for initialization from the command-line arguments.
 */
namespace CyroTix.Server.Network.Lib.SandBox
{
    public interface ISandBoxBootstrapper
    {
        void Initialize(string[] commandLineArgs);
    }
}
