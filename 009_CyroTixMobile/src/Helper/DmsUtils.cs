/*
 * Picks a thumbnail image for a document from its file extension, and reads the configured video
 * record quality from the application settings.
 */
namespace CyroTix.Mobile.Helper
{
    using Xamarin.Forms;
    using CyroTix.Framework.Session;
    using CyroTix.Framework.Data;
    using CyroTix.Mobile.UI.Settings;

    /// <summary>
    /// DmsUtils.
    /// </summary>
    public static class DmsUtils
    {
        #region Methods

        /// <summary>
        /// GetDocumentThumbnailSource.
        /// </summary>
        ///  <param name="fileName">FileName.</param>
        public static ImageSource GetDocumentThumbnailSource(string fileName)
        {
            // GetFileExtension returns the text after the last '.', returns the whole name when it
            // has no dot, and returns an empty string for null or empty input. Any of these that
            // is not listed below falls to the default thumbnail.
            var fileType = FileHelper.GetFileExtension(fileName);
            // Lower-casing first lets "Report.DOCX" match "docx" and get the Word thumbnail.
            switch (fileType.ToLower())
            {
                case "txt":
                    return UiConst.TxtThumbnail;
                case "doc":
                case "docx":
                    return UiConst.WordThumbnail;
                case "xls":
                case "xlsx":
                    return UiConst.ExcellThumbnail;
                case "ppt":
                case "pptx":
                    return UiConst.PowerpointThumbnail;
                case "mp4":
                case "avi":
                case "wmv":
                case "mov":
                case "flv":
                // Animated "gif" files get the video thumbnail, not an image one.
                case "gif":
                case "mpg":
                case "mpeg":
                case "3gp":
                case "3g2":
                    return UiConst.VideoThumbnail;
                default:
                    return UiConst.DefaultThumbnail;
            }
        }

        /// <summary>
        /// GetVideoQuality.
        /// </summary>
        public static string GetVideoQuality()
        {
            return ApplicationSettings.GetValueAsObjectByKey("VideoRecordQuality").ToString();
        }

        #endregion
    }
}
