namespace CyroTix.Mobile.Helper
{
    using System.Linq;
    using System;

    /// <summary>
    /// FileHelper.
    /// </summary>
    public static class FileHelper
    {
        #region Methods

        /// <summary>
        /// GetMimeType.
        /// </summary>
        public static string GetMimeType(string fileName)
        {
            if (fileName.ToLower().EndsWith(".txt"))
            {
                // Checks run in order on the lowercased name, so the first matching suffix
                // decides.
                return "text/*";
            }
            else if (fileName.ToLower().EndsWith(".doc") || fileName.ToLower().EndsWith(".docx"))
            {
                return "application/msword";
            }
            else if (fileName.ToLower().EndsWith(".xls") || fileName.ToLower().EndsWith(".xlsx"))
            {
                return "application/vnd.ms-excel";
            }
            else if (fileName.ToLower().EndsWith(".jpg") || fileName.ToLower().EndsWith(".jpeg") || fileName.ToLower().EndsWith(".png"))
            {
                // Png files are reported as "image/jpeg" too.
                return "image/jpeg";
            }
            else if (fileName.ToLower().EndsWith(".3gpp") || fileName.ToLower().EndsWith(".mp3"))
            {
                return "audio/mp3";
            }
            else if (fileName.ToLower().EndsWith(".mp4"))
            {
                return "video/mp4";
            }
            else if (fileName.ToLower().EndsWith(".pdf"))
            {
                return "application/pdf";
            }

            // Unknown or missing extensions get the wildcard type.
            return "*/*";
        }

        /// <summary>
        /// Gets the file extension.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The file extension.</returns>
        public static string GetFileExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            // Returns the text after the last dot, without the dot, e.g. "a.b.pdf" gives "pdf".
            return fileName.Split('.').LastOrDefault();
        }

        /// <summary>
        /// Gets the current date and time as string: year, month, day, '_', hour, minute, second (without leading zeros).
        /// </summary>
        public static string GetDateTimeNowString()
        {
            // Do not change the format below. This format will be used for prefix in a file (in DMS). So, do not use ':' and '\' characters
            return
            System.DateTime.Now.Date.Year.ToString() +
            System.DateTime.Now.Date.Month.ToString() +
            System.DateTime.Now.Date.Day.ToString() + '_' +
            System.DateTime.Now.Hour.ToString() +
            System.DateTime.Now.Minute.ToString() +
            System.DateTime.Now.Second.ToString();
        }

        #endregion
    }
}
