/*
 * Implements the progress dialog client interface by handing each call to the injected proxy's
 * FakeInvoke, with the method name taken by reflection and the arguments packed in declared order;
 * nothing is returned or kept besides the proxy.
 */
namespace CyroTix.Server.VfmApi.Lib.ProgressDialog
{
    using System.Reflection;
    using CyroTix.Server.Network.Lib.Callable;

    public class ProgressDialogClientApiMockUp : IProgressDialogClientApi
    {
        private IProxy _proxy;

        public ProgressDialogClientApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public void ReportSetProgress(double value, string message)
        {
            // GetCurrentMethod names this method, so renaming a member changes the name the proxy
            // receives.
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] {value, message});
        }

        public void ResetProgressBoundaries(double min, double max)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { min, max });
        }

        public void SetIcon(string iconfilename)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { iconfilename });
        }

        public void SetIsIndeterminate(bool value)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { value });
        }
    }
}
