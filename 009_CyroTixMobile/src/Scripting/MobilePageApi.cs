/*
 * Shows dialogs for scripts on the page that a rule stored in its context. Each method looks up
 * that page and starts a background task that posts the dialog to the main thread. It then returns
 * at once, without waiting for the user to answer.
 */
using System.Threading.Tasks;
using ZalroNor.Context;
using CyroTix.Framework.Logging;
using CyroTix.Process.Lib.Api;
using CyroTix.Toolkit.Consts;
using Xamarin.Forms;

namespace CyroTix.Mobile.Scripting {
    public class MobilePageApi : IMobilePageApiScripting {
        public static readonly IMobilePageApiScripting Instance = new MobilePageApi();
        public bool Alert(IAppContext env, string title, string message) {
            // Needs the page stored under CurrentMobilePage; without it nothing is shown and false comes
            // back.
            if (!(env.Find(RuleArgNames.CurrentMobilePage) is Page page)) {
                LogWrapper.Write($"unable to show Alert: {message} because no {RuleArgNames.CurrentMobilePage} was found in the environment");
                return false;
            }

            // The true returned below only means the dialog was queued; a script cannot learn when
            // or whether the user closed it.
            Task.Run(() => {
                Device.BeginInvokeOnMainThread(async () => { await page.DisplayAlert(title, message, "ok"); });
            });
            return true;
        }

        /// <summary>
        /// Returns 1 once the action sheet is queued and 0 when no page is in the context. The
        /// button the user picks is never returned, because the awaited result is discarded inside
        /// the main-thread callback.
        /// </summary>
        public int Action(IAppContext env, string title, string message, string accept, string cancel) {
            if (!(env.Find(RuleArgNames.CurrentMobilePage) is Page page)) {
                LogWrapper.Write($"unable to show Alert: {message} because no {RuleArgNames.CurrentMobilePage} was found in the environment");
                return 0;
            }

            Task.Run(() => {
                Device.BeginInvokeOnMainThread(async () => { await page.DisplayActionSheet(title, message, "ok", accept, cancel); });
            });
            return 1;
        }
    }
}
