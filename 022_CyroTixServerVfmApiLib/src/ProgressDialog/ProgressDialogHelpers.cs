/*
 * Drives a client progress dialog from server code while keeping the bar value on the server
 * through IUiApi. Wait and ResetCounter zero both and stamp the stored bar with the current time.
 * Later progress calls store the bar every time but forward its percentage to the dialog only once
 * the stamp is older than a minimum interval, then restamp it. A static last message, shared
 * process-wide, drops repeats.
 */
namespace CyroTix.Server.VfmApi.Lib.ProgressDialog
{
    using System;
    using CyroTix.Server.Network.Lib.Callable;
    using CyroTix.Server.Network.Lib.AppCommunication;
    using CyroTix.DefLib.Access.View.Ribbon;

    public static class ProgressDialogHelpers
    {
        private static string lastMessage;

        public static void Wait(string message = "")
        {
            IProgressDialogClientApi api = AppCommunicationClientWrapper.GetCaller<IProgressDialogClientApi>();
            api.SetIsIndeterminate(true);
            api.ResetProgressBoundaries(0, 1);
            api.ReportSetProgress(0, message);
            var uiApi = CallableFactory.Call<IUiApi>();
            // Stamping with now also opens a fresh throttle window, so progress within the next
            // interval is stored without reaching the dialog.
            uiApi.SetProgressBar(new ProgressBarStatusChange(DateTime.Now, 0));
        }
         
        public static void ResetCounter(string message = "")
        { 
            IProgressDialogClientApi api = AppCommunicationClientWrapper.GetCaller<IProgressDialogClientApi>();
            api.SetIsIndeterminate(false);
            api.ResetProgressBoundaries(0, 1);
            api.ReportSetProgress(0, message);
            var uiApi = CallableFactory.Call<IUiApi>();
            uiApi.SetProgressBar(new ProgressBarStatusChange(DateTime.Now, 0));
        }

        public static void ProgressMessage(string message)
        {
            if (message == lastMessage)
                return;
            // The message is recorded before the throttled report, so a repeat returns early even
            // when the first report was held back.
            lastMessage = message;
            ReportSetProgressFromServer(0d, message, 0);
        }
    
        public static void StatusMessage(string message)
        {
            // Checks the last message without updating it, then reports unthrottled and leaves the
            // stored bar alone.
            if (message == lastMessage)
                return;
            IProgressDialogClientApi api = AppCommunicationClientWrapper.GetCaller<IProgressDialogClientApi>();
            api.ReportSetProgress(0d, message);
        }

        public static void SetAbsoluteProgress(double absoluteProgress, string message, int shortestInterval)
        {
            var uiApi = CallableFactory.Call<IUiApi>();
            var progressBarValues = uiApi.GetProgressBar();
            // An interval of 0 means 2 seconds. With stamp t and interval 0, a call at t+1s keeps
            // t, stores the value and sends nothing; a call at t+3s finds t+2s past, restamps with
            // now and reports the percentage SetProgressBar returns.
            var progressDate = progressBarValues.Date.AddSeconds(shortestInterval == 0 ? 2 : shortestInterval) < DateTime.Now ? DateTime.Now : progressBarValues.Date;
            var p = uiApi.SetProgressBar(new ProgressBarStatusChange(progressDate, absoluteProgress));
            if (progressDate != progressBarValues.Date)
            {
                IProgressDialogClientApi api = AppCommunicationClientWrapper.GetCaller<IProgressDialogClientApi>();
                api.ReportSetProgress(p.Percentage, message);
            }
        }

        public static void ReportSetProgressFromServer(double progress, string message, int shortestInterval)
        {
            var uiApi = CallableFactory.Call<IUiApi>();
    
            var progressBarValues = uiApi.GetProgressBar();
            var progressDate = progressBarValues.Date.AddSeconds(shortestInterval == 0 ? 2 : shortestInterval) < DateTime.Now ? DateTime.Now : progressBarValues.Date;
            // Progress is a delta: stored 40 plus progress 5 passes 45 to SetProgressBar, whereas
            // SetAbsoluteProgress replaces the value.
            var newValue = new ProgressBarStatusChange(progressDate, progress + progressBarValues.Percentage);
            var p = uiApi.SetProgressBar(newValue);
            if (progressDate != progressBarValues.Date)
            {
                IProgressDialogClientApi api = AppCommunicationClientWrapper.GetCaller<IProgressDialogClientApi>();
                api.ReportSetProgress(p.Percentage, message);
            }
        }
    }
}
