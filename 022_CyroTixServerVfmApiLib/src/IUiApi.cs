namespace CyroTix.Server.VfmApi.Lib
{
    using CyroTix.DefLib.Access.View.Ribbon;

    /// <summary>
    /// SetProgressBar returns the resulting status, and GetProgressBar returns the stored status.
    /// ProgressDialogHelpers reads Percentage from the first and uses Date from the second to
    /// throttle dialog updates. AddProgressBar returns only a percentage.
    /// </summary>
    public interface IUiApi
    {
        /// <summary>
        /// Reset the progress bar and message
        /// </summary>
        void ResetProgressBar();

        /// <summary>
        /// Add a value to the progress bar
        /// </summary>
        /// <param name="addValued">Value to add</param>
        /// <returns>Progress bar value in percent</returns>
        double AddProgressBar(ProgressBarStatusChange addValued);

        /// <summary>
        /// Set a absolut value on the progress bar
        /// </summary>
        /// <param name="newValue">Value to set</param>
        /// <returns>The resulting progress bar status</returns>
        ProgressBarStatusChange SetProgressBar(ProgressBarStatusChange newValue);

        /// <summary>
        /// Get the ProgressBar status
        /// </summary>
        /// <returns>The progress bar status</returns>
        ProgressBarStatusChange GetProgressBar();

        /// <summary>
        /// Fetch the ribbon
        /// </summary>
        /// <param name="installId">The instalation id</param>
        /// <param name="userId">The user id</param>
        /// <returns>The ribbon tabs</returns>
        RibbonTab[] GetRibbonList(string installId, string userId);

        /// <summary>
        /// Load a image in specific size
        /// </summary>
        /// <param name="installId">The instalation Id</param>
        /// <param name="name">Name of Image</param>
        /// <param name="size">Size of the image</param>
        /// <returns> The image as byte array</returns>
        byte[] LoadImage(string installId, string name, int size);
    }
}
