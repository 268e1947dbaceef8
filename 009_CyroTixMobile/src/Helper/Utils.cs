namespace CyroTix.Mobile.Helper
{
    using System;
    using System.IO;
    using Xamarin.Forms;
    using System.Security.Cryptography;
    using CyroTix.Framework.Logging;

    /// <summary>
    /// Various helper methods
    /// </summary>
    public static class Utils
    {
        #region Methods

        /// <summary>
        /// Calculates the MD for the file and coverts it to base64 presentatino
        /// </summary>
        /// <param name="inputBytes">Bytes of the file</param>
        /// <returns>Returns the base64 presentation of the hash</returns>
        public static string GetFileHash(byte[] inputBytes)
        {
            try
            {
                using (var md5 = MD5.Create())
                {
                    // The digest is 16 bytes, so the Base64 string is always 24 characters.
                    return Convert.ToBase64String(md5.ComputeHash(inputBytes));
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and an empty string is returned, so callers must treat "" as
                // no hash.
                LogWrapper.LogException(ex, "Method: GetFileHash");
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts the object to generic type or throws an exception
        /// </summary>
        /// <typeparam name="T">Type to convert to</typeparam>
        /// <param name="value">Value to be converted</param>
        public static T ConvertTo<T>(object value)
        {
            // Throws if the value is not IConvertible or cannot be converted to T.
            return (T)Convert.ChangeType(value, typeof(T));
        }
        #endregion
    }
}
