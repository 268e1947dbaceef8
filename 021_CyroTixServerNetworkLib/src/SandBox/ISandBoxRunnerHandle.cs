/*
 * Handle to a started sandbox: two waits with millisecond timeouts, Kill, and a liveness check.
 */
namespace CyroTix.Server.Network.Lib.SandBox
{
    public interface ISandBoxRunnerHandle
    {
        int Wait(int timeoutInMilliseconds);

        int WaitForInit(int timeoutInMilliseconds);

        void Kill();

        bool IsAlive();
    }
}
