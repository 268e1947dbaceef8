/*
 * Callbacks into a data management client: logging off users, status and progress updates, a
 * problems dialog, and waiting message and input boxes.
 */
using System;

namespace ZalroNor.ServerAPI
{
    public interface IDatamanagementClientApi
    {
        void LogOffDmUser(Guid ownToken, string userId = null, bool ignoreOwnToken = false);

        void UpdateStatusFromServer(int messageNo, string packageException, bool subStatus = false, bool isError = false);
        /// <summary>
        /// maxValue defaults to 100, so progress reads as a percentage unless the caller passes
        /// another maximum.
        /// </summary>
        void SetProgress(int messageNo, int progress, int maxValue = 100, bool subProgress = false);
        void ShowProblemsDialog(object problems);

        void ShowMessageBoxWait(string title, string text, int defaultButton, object[] buttons);
        /// <summary>
        /// Returns the entered string; defaultReturn supplies the starting value.
        /// </summary>
        string ShowInputBoxWait(string title, string text, string defaultReturn);
    }
}
