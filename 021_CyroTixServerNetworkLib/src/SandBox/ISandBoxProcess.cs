/*
 * Contract for a sandbox process that receives the command-line arguments in both Initialize and
 * Run.
 */
using System.Security.Claims;
using System.Security.Principal;

namespace CyroTix.Server.Network.Lib.SandBox
{
    public interface ISandBoxProcess
    {
        void Initialize(string[] commandlineArguments);

        void Run(string[] commandlineArguments);
    }
}
