/*
 * Carries one file's image source, name, size, raw bytes, path, extension, category and
 * delete-after-upload flag as settable properties, with no validation and only type defaults.
 */
#region Using

using Xamarin.Forms;

#endregion

namespace CyroTix.Mobile.Model.Media
{
    public class FileInformation
    {
        public ImageSource Image { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public byte[] Content { get; set; }

        public string FilePath { get; set; }

        public string FileExtension { get; set; }

        public string Category { get; set; }

        public bool DeleteDocumentAfterUpload { get; set; }
    }
}
