/*
 * Finds the largest order number among today's DMS JPEG file names, or 0 when no name matches.
 */
namespace CyroTix.Mobile.Helper
{
    /// <summary>
    /// DeviceFilesContent.
    /// </summary>
    public static class DeviceFilesContent
    {
        #region Methods

        /// <summary>
        /// Gets the highest order number of the DMS images taken today.
        /// </summary>
        /// <param name="fileNames">FileNames.</param>
        public static int GetHighestOrderByDate(string[] fileNames)
        {
            var nextFileNr = 0;
            // Today's date is built as year, month and day without leading zeros, so the file
            // name's date part must be formatted the same way to match.
            var formatedDate = $"{System.DateTime.Now.Date.Year}{System.DateTime.Now.Date.Month}{System.DateTime.Now.Date.Day}";
            foreach (var fileName in fileNames)
            {
                // Names ending ").jpg" are skipped, so "DMS_<today>_7(1).jpg" does not count.
                if (fileName.EndsWith(".jpg") && !fileName.EndsWith(").jpg") && fileName.StartsWith("DMS"))
                {
                    // Drops ".jpg" and the first four characters, so "DMS_<today>_7.jpg" becomes
                    // "<today>_7", giving date "<today>" and order "7". A name without '_' or with
                    // a non-numeric order throws here or in int.Parse.
                    var fnameWithouExtension = fileName.Substring(0, fileName.Length - 4).Substring(4);
                    var datePartFromFilename = fnameWithouExtension.Split('_')[0];
                    var orderPartFromFilename = fnameWithouExtension.Split('_')[1];
                    if (datePartFromFilename.Equals(formatedDate) && int.Parse(orderPartFromFilename) >= nextFileNr)
                    {
                        nextFileNr = int.Parse(orderPartFromFilename);
                    }
                }
            }

            return nextFileNr;
        }

        #endregion
    }
}
