/*
 * Shows a loading indicator only after a delay and, if it stays up too long, swaps it for a
 * timeout popup with an OK button. Show arms a one-shot display timer, so work that calls Hide
 * before it fires never shows the indicator. When the display timer fires, it shows the indicator
 * and arms a 180-second hide timer, which hides the indicator and then shows the popup. All state
 * is static and shared through Instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model.Config;
using CyroTix.Mobile.UI.Settings;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Alert
{
    public class LoadingView
    {
        public static LoadingView Instance { get; } = new LoadingView();

        /// <summary>
        /// Progress is the ordinary indicator, and ProgressPopup is the timeout message that its OK
        /// button closes.
        /// </summary>
        private static readonly IProgress Progress;
        private static readonly IProgress ProgressPopup;
        private static readonly Timer TimerToDisplay;
        private static readonly Timer TimerToHide;

        public string Status
        {
            set => Device.BeginInvokeOnMainThread(
                () => { Progress.Title = value; });
        }

        static LoadingView()
        {
            // Each indicator is resolved from the Unity container with its own ProgressConfig,
            // passed as the "config" parameter.
            Progress
                = Bootstrapper.Container.Resolve<IProgress>(
                    new ParameterOverride("config", new ProgressConfig()));
            var loadingTimeoutPopup =
                new ProgressConfig()
                {
                    CancelText = "OK",
                    OnCancel = () =>
                    {
                        ProgressPopup?.Hide();
                    }
                };
            ProgressPopup
                = Bootstrapper.Container.Resolve<IProgress>(
                    new ParameterOverride("config", loadingTimeoutPopup));

            // Created disarmed (due time Infinite); a period of 0 makes each arming fire once.
            TimerToHide = new Timer(state =>
                    Instance.Hide(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                            ProgressPopup.Title = UiResource.DisplayMessage.LoadingTimeoutExceeded);

                        ProgressPopup.Show();
                    }),
                null,
                Timeout.Infinite,
                0);

            TimerToDisplay = new Timer(state =>
                {
                    try
                    {
                        // A popup left over from an earlier timeout is closed first; if the
                        // indicator is already up, the hide timer is not re-armed.
                        if (ProgressPopup.IsShowing)
                            ProgressPopup.Hide();

                        if (Progress.IsShowing)
                            return;

                        Progress?.Show();
                        TimerToHide?.Change(TimeSpan.FromSeconds(180), TimeSpan.Zero);
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                },
                null,
                Timeout.Infinite,
                0);
        }

        /// <summary>
        /// Each call restarts the display countdown, so repeated calls push back when the indicator
        /// appears.
        /// </summary>
        public void Show(string status = null, Action invokeOnWorkerThread = null)
        {
            if (!string.IsNullOrEmpty(status))
                Status = status;

            try
            {
                TimerToDisplay?.Change(
                    TimeSpan.FromSeconds(UiConst.LoadingBeforeToDisplayTimeout),
                    TimeSpan.Zero);
            }
            catch (Exception)
            {
                // ignore
            }

            // On Android the callback runs directly on a pool thread; elsewhere it runs on the
            // main thread after 1.5 seconds.
            Task.Run(async () =>
            {
                if (invokeOnWorkerThread == null)
                    return;

                if (Device.RuntimePlatform == "Android")
                {
                    invokeOnWorkerThread();
                }
                else if (Device.RuntimePlatform == "Windows")
                {
                    await Task.Delay(1500);
                    Device.BeginInvokeOnMainThread(invokeOnWorkerThread);
                }
                else
                {
                    await Task.Delay(1500);
                    Device.BeginInvokeOnMainThread(invokeOnWorkerThread);
                }
            }).ConfigureAwait(false);
        }

        public void Hide(Action actionAfterHide = null)
        {
            try
            {
                // Disarming both timers first keeps a pending display or timeout from firing after
                // this hide.
                TimerToHide?.Change(Timeout.Infinite, 0);
            }
            catch (Exception)
            {
                // ignore
            }

            try
            {
                TimerToDisplay?.Change(Timeout.Infinite, 0);
            }
            catch (Exception)
            {
                // ignore
            }

            // actionAfterHide runs after Progress.Hide on the same task, so the timeout popup
            // appears only once the indicator is gone.
            Task.Run(() =>
            {
                Progress?.Hide();
                actionAfterHide?.Invoke();
            }).ConfigureAwait(false);
        }
    }
}
