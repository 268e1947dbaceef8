/*
 * Captures a photo or video with the system camera into an app folder under the public Pictures
 * directory and turns the activity result into a FileInformation. A capture method picks a unique
 * name and passes a FileProvider URI as the output. It starts the activity with request code 0 for
 * a picture or 1 for a video and returns the task of a fresh static _tcs. OnImageResult or
 * OnVideoResult must then be called with the result code; they read the static file fields the
 * launch set and complete that task.
 */
using Android.Content;
using Xamarin.Forms;
using Android.Support.V4.Content;
using Java.IO;
using CyroTix.Mobile.Interface.Media;
using System.Threading.Tasks;
using cyrotix.mobile.Droid;
using CyroTix.Mobile.Helper;
using System.Linq;
using CyroTix.Mobile.Model.Media;
using System.IO;
using Android.App;
using Application = Android.App.Application;
using Android.Net;
using Android.OS;
using Android.Provider;
using Java.Util;
using CyroTix.Mobile.Model.Request;

namespace CyroTix.Mobile.Droid.Media
{
    public class DroidCameraProvider : ICameraProvider
    {
        /// <summary>
        /// Static fields shared by all instances, so only the latest capture is tracked.
        /// </summary>
        private static Java.IO.File _photoFile;
        private static Java.IO.File _videoFile;
        private static Java.IO.File _pictureDirectory;
       
        private static TaskCompletionSource<FileInformation> _tcs;

        public Task<FileInformation> TakePictureAsync()
        {
            var intent = new Intent(MediaStore.ActionImageCapture);

            _pictureDirectory = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), ApplicationSettings.GetValueAsObjectByKey("AppFolderName").ToString());

            if (!_pictureDirectory.Exists())
            {
                _pictureDirectory.Mkdirs();
            }

            var dateNow = FileHelper.GetDateTimeNowString();

            var fileList = _pictureDirectory.ListFiles().Select(x => x.Name).ToArray();

            string fileName;

            var defaultFileName = "DMS_" + dateNow + ".jpg";
            // If DMS_<date>.jpg is taken, the suffix is one above what GetHighestOrderByDate
            // returns for the existing names, so 2 gives DMS_<date>_3.jpg.
            if (fileList.Contains(defaultFileName))
            {
                var highestOrder = DeviceFilesContent.GetHighestOrderByDate(fileList); 
                fileName = string.Format("DMS_{0}_{1}.jpg", dateNow, highestOrder + 1);
            }
            else
            {
                fileName = defaultFileName;
            }

            _photoFile = new Java.IO.File(_pictureDirectory, fileName);

            // The authority must match a FileProvider the app declares; the camera app then
            // receives a content URI instead of a raw path.
            Android.Net.Uri fileUri = FileProvider.GetUriForFile(Application.Context, "lanrono.lanrono.fileprovider", _photoFile);
            intent.PutExtra(MediaStore.ExtraOutput, fileUri);

            // SetFlags replaces existing flags and AddFlags adds to them, so the camera app gets
            // both read and write grants on the URI.
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);

            MainActivity.Instance.StartActivityForResult(intent, 0);

            // The source is created after the activity starts. OnImageResult completes it when the
            // result comes back later.
            _tcs = new TaskCompletionSource<FileInformation>();

            return _tcs.Task;
        }

        public Task<FileInformation> TakeVideoAsync()
        {
            var intent = new Intent(MediaStore.ActionVideoCapture);

            _pictureDirectory = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), ApplicationSettings.GetValueAsObjectByKey("AppFolderName").ToString());

            if (!_pictureDirectory.Exists())
            {
                _pictureDirectory.Mkdirs();
            }

            var dateNow = FileHelper.GetDateTimeNowString();

            var fileList = _pictureDirectory.ListFiles().Select(x => x.Name).ToArray();

            string fileName;

            var defaultFileName = "DMS_" + dateNow + ".mp4";
            // Same naming rule as pictures, with .mp4 and the same counter across all files in the
            // folder.
            if (fileList.Contains(defaultFileName))
            {
                var highestOrder = DeviceFilesContent.GetHighestOrderByDate(fileList);
                fileName = string.Format("DMS_{0}_{1}.mp4", dateNow, highestOrder + 1);
            }
            else
            {
                fileName = defaultFileName;
            }

            _videoFile = new Java.IO.File(_pictureDirectory, fileName);

            Android.Net.Uri fileUri = FileProvider.GetUriForFile(Application.Context, "lanrono.lanrono.fileprovider", _videoFile);
            intent.PutExtra(MediaStore.ExtraOutput, fileUri);
            // Value 1 requests high quality, and 0 would request low.
            intent.PutExtra(MediaStore.ExtraVideoQuality, 1);

            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);

            MainActivity.Instance.StartActivityForResult(intent, 1);

            _tcs = new TaskCompletionSource<FileInformation>();

            return _tcs.Task;
        }

        /// <summary>
        /// Canceled yields null, any other non-Ok code faults the task, and Ok reads the whole
        /// photo into Content with FilePath set to the folder.
        /// </summary>
        public static void OnImageResult(Result resultCode)
        {
            if (resultCode.Equals(Result.Canceled))
            {
                _tcs.TrySetResult(null);
                return;
            }

            if (!resultCode.Equals(Result.Ok))
            {
                _tcs.TrySetException(new System.Exception("Unexpected error"));
                return;
            }

            var fileResult = new FileInformation
            {
                Image = ImageSource.FromFile(_photoFile.Path),
                FilePath = _pictureDirectory.Path,
                FileName = _photoFile.Name,
                FileExtension = FileHelper.GetFileExtension(_photoFile.Name),
                FileSize = _photoFile.Length(),
                Content = System.IO.File.ReadAllBytes(_photoFile.Path)
            };

            _tcs.TrySetResult(fileResult);
        }

        /// <summary>
        /// Works like OnImageResult on the video file, including an Image built from the video's
        /// path.
        /// </summary>
        public static void OnVideoResult(Result resultCode, Intent data)
        {
            if (resultCode.Equals(Result.Canceled))
            {
                _tcs.TrySetResult(null);
                return;
            }

            if (!resultCode.Equals(Result.Ok))
            {
                _tcs.TrySetException(new System.Exception("Unexpected error"));
                return;
            }

            var fileResult = new FileInformation
            {
                Image = ImageSource.FromFile(_videoFile.Path),
                FilePath = _pictureDirectory.Path,
                FileName = _videoFile.Name,
                FileExtension = FileHelper.GetFileExtension(_videoFile.Name),
                FileSize = _videoFile.Length(),
                Content = System.IO.File.ReadAllBytes(_videoFile.Path)
            };

            _tcs.TrySetResult(fileResult);
        }
    }
}
