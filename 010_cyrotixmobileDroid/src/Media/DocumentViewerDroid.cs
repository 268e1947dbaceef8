/*
 * Implements IDocumentViewer on Android. It saves bytes into an app folder under the public
 * Downloads directory, opens saved files through an ACTION_VIEW chooser, and picks files from the
 * photo gallery or the system document picker. The static _fileDirectory and _tcs are reassigned
 * by most calls and shared by all instances. DownloadDocumentFile and SaveFileAsync record the
 * last saved file, which ShowDocumentFile then opens. TakeFileFromFiles hands
 * OpenDocumentResultHandeler to MainActivity and awaits _tcs until that handler completes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyroTix.Mobile.Interface.Media;
using Xamarin.Forms;
using Java.IO;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Model.Media;
using System.IO;
using Plugin.Media;
using Android.Content;
using cyrotix.mobile.Droid;
using Android.Database;
using Android.App;
using Android.Net;
using Android.OS;
using Android.Provider;

namespace CyroTix.Mobile.Droid.Media
{
    public class DocumentViewerDroid : IDocumentViewer
    {
        /// <summary>
        /// Set by TakeFileFromFiles and called by OpenDocumentResultHandeler with the picked file.
        /// </summary>
        private Action<FileInformation> FileSelectedEventHandeler;
        private static Java.IO.File _fileDirectory;
        /// <summary>
        /// Each operation creates a new source, and the picker handler completes whichever one was
        /// created last.
        /// </summary>
        private static TaskCompletionSource<FileInformation> _tcs;
        /// <summary>
        /// Set by DownloadDocumentFile and SaveFileAsync and read by ShowDocumentFile, so one of
        /// them must run first on the same instance.
        /// </summary>
        private string _lastDownloadedFileName;
        private string _lastDownloadedFilePath;

        public Task<FileInformation> DownloadDocumentFile(byte[] content, string name, bool overwrite = false,
            bool withoutContent = false, bool viaPicker = false)
        {
            _tcs = new TaskCompletionSource<FileInformation>();

            try
            {
                var fileName = name;

                var ext = FileHelper.GetFileExtension(name);

                // The folder is a subfolder of Downloads named by the AppFolderName setting; the
                // other save and view methods use the same folder.
                _fileDirectory = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, ApplicationSettings.GetValueAsObjectByKey("AppFolderName").ToString());

                if (!_fileDirectory.Exists())
                {
                    Directory.CreateDirectory(_fileDirectory.AbsolutePath);
                }

                // List returns bare names, or null when the directory cannot be listed; in that
                // case the name is used as given.
                var fileList = _fileDirectory.List();
                if (fileList != null)
                {
                    if (!overwrite)
                    {
                        var fileExt = FileHelper.GetFileExtension(name);
                        // name2 is the name without its dot and extension, assuming the extension
                        // comes back without the dot. With report.pdf and pdf it is report, and
                        // the loop then tries report(1).pdf, report(2).pdf and so on until a name
                        // is free.
                        var name2 = fileName.Remove(fileName.Length - fileExt.Length - 1, fileExt.Length + 1);
                        var num = 0;
                        // An ordinal, case-sensitive match against the listed names.
                        while (fileList.Contains(fileName))
                        {
                            fileName = name2 + "(" + (num + 1) + ")." + fileExt;
                            num++;
                        }
                    }
                }

                // WriteAllBytes replaces an existing file, which is what happens when overwrite is
                // true and the name is taken.
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(_fileDirectory.Path, fileName), content);

                // FilePath holds only the folder, and FileExtension comes from the requested name,
                // whose extension a renamed file keeps.
                var documentFileSaved = new FileInformation
                {
                    FileName = fileName,
                    FilePath = _fileDirectory.Path,
                    FileExtension = ext
                };

                _lastDownloadedFileName = fileName;
                _lastDownloadedFilePath = _fileDirectory.Path;

                _tcs.TrySetResult(documentFileSaved);

                return _tcs.Task;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void ShowDocumentFile()
        {
            var uri = Android.Net.Uri.Parse("file://" + System.IO.Path.Combine(_lastDownloadedFilePath, _lastDownloadedFileName));
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, FileHelper.GetMimeType(_lastDownloadedFileName));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
            try
            {
                MainActivity.Instance.StartActivity(Intent.CreateChooser(intent, "Select App"));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task<FileInformation> TakeFileFromGallery()
        {
            _tcs = new TaskCompletionSource<FileInformation>();

            var file = await CrossMedia.Current.PickPhotoAsync();

            // On a cancelled pick the new _tcs is left uncompleted.
            if (file == null)
                return null;

            var inputStream = file.GetStream();
            // The buffer is sized from the stream's reported Length.
            var bytes = new byte[inputStream.Length];
            // Reads until the bytes array is filled or the end of the stream is reached.
            var offset = 0;
            int read;
            // ReadAsync may return fewer bytes than asked, so offset advances until the buffer is
            // full or a read returns 0.
            while (offset < bytes.Length && (read = await inputStream.ReadAsync(bytes, offset, bytes.Length - offset)) > 0)
                offset += read;

            // The name is the last segment after '/', so /storage/DCIM/IMG_1.jpg gives IMG_1.jpg.
            var filename = file.Path.Split('/').LastOrDefault();

            var result = new FileInformation
            {
                FilePath = file.Path,
                Image = ImageSource.FromStream(() => inputStream),
                Content = bytes,
                FileName = filename,
                FileSize = inputStream.Length,
                FileExtension = FileHelper.GetFileExtension(filename)
            };

            _tcs.TrySetResult(result);

            return await _tcs.Task;
        }

        /// <summary>
        /// Starts the document picker on the main thread. The task completes when
        /// OpenDocumentResultHandeler runs, with null if the picker is cancelled.
        /// </summary>
        public async Task<FileInformation> TakeFileFromFiles(Action<FileInformation> fileSelectedEventHandeler)
        {
            // Stored before the picker starts so the result handler can call it.
            FileSelectedEventHandeler = fileSelectedEventHandeler;

            _tcs = new TaskCompletionSource<FileInformation>();

            try
            {
                // Only queuing the call is inside the try; the picker itself starts later on the
                // UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    handle();
                });
            }
            catch (Exception ex)
            {

            }

            void handle() => MainActivity.Instance.HandleOpenDocumentFunctionality(OpenDocumentResultHandeler);

            return await _tcs.Task;
        }

        private void OpenDocumentResultHandeler(int requestCode, Result resultCode, Intent data)
        {
            // On cancel the completion source is completed with null so the awaiting caller
            // resumes.
            if (resultCode != Result.Ok)
            {
                _tcs.TrySetResult(null);
                return;
            }

            // These defaults remain when the cursor has no row. An empty name and size 0 give an
            // empty Content array.
            string displayNameFile = "";
            long size = 0;
            string[] projection = { MediaStore.MediaColumns.DisplayName, MediaStore.MediaColumns.Size };

            var cursorLoader = new CursorLoader(MainActivity.Instance, data.Data, projection, null, null, null);
            // LoadInBackground is called directly, so the name-and-size query runs on the calling
            // thread.
            var cursor = (ICursor)cursorLoader.LoadInBackground();

            if (cursor.MoveToFirst())
            {
                displayNameFile = cursor.GetString(cursor.GetColumnIndex(projection[0]));
                size = cursor.GetLong(cursor.GetColumnIndex(projection[1]));
            }

            // FilePath is the content URI's path, not necessarily a file-system path, and no
            // extension is derived.
            var result = new FileInformation
            {
                FilePath = data.Data.Path,
                Content = GetUriByteArray(data.Data, size),
                FileName = displayNameFile,
                FileExtension = ""
            };

            // The callback runs before SetResult, so it sees the file before the awaiting caller
            // resumes.
            FileSelectedEventHandeler(result);

            // SetResult throws InvalidOperationException if this source was already completed.
            _tcs.SetResult(result);
        }

        /// <summary>
        /// Only the first size bytes, as reported by the provider, are read; if the stream ends
        /// sooner the rest of the array stays zero.
        /// </summary>
        private byte[] GetUriByteArray(Android.Net.Uri data, long size)
        {
            var inputStream = Android.App.Application.Context.ContentResolver.OpenInputStream(data);
            var bytes = new byte[size];
            var offset = 0;
            int read;
            while (offset < size && (read = inputStream.Read(bytes, offset, (int)size - offset)) > 0)
                offset += read;
            inputStream.Close();
            return bytes;
        }

        public Task<string> GetDownloadDirectoryPath(bool viaPicker = false)
        {
            // Mkdirs also creates parent folders, and the result is the app folder's absolute
            // path.
            _fileDirectory = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads), ApplicationSettings.GetValueAsObjectByKey("AppFolderName").ToString());

            if (!_fileDirectory.Exists())
                _fileDirectory.Mkdirs();

            return Task.FromResult(_fileDirectory.AbsolutePath);
        }

        public Task<byte[]> GetFileContent(string path)
        {
            try
            {
                var file = new System.IO.FileInfo(path);

                // An absent file throws FileNotFoundException with the path as its message.
                if (!file.Exists)
                    throw new System.IO.FileNotFoundException(path);

                return Task.FromResult(System.IO.File.ReadAllBytes(path));
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public void DeleteFile(string path)
        {
            try
            {
                // Overwrites the shared _fileDirectory, which every method using the app folder
                // rebuilds first.
                _fileDirectory = new Java.IO.File(path);

                // Java's Delete reports failure through its boolean result rather than by
                // throwing.
                _fileDirectory.Delete();
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public bool IsPathExists(string path)
        {
            try
            {
                // Only directories count, so a path to a file returns false.
                return Directory.Exists(path);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region UWP only

        public Task<string> GetPickedFolderPath()
        {
            // Returns a null Task rather than a task holding null.
            return null;
        }

        #endregion

        #region Used for V2

        /// <summary>
        /// Writes the given name into the app folder, replacing any same-named file without
        /// DownloadDocumentFile's renaming.
        /// </summary>
        public Task<bool> SaveFileAsync(byte[] content, string path, string documentName, bool isLocal = false)
        {
            try
            {
                _tcs = new TaskCompletionSource<FileInformation>();

                _fileDirectory = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, ApplicationSettings.GetValueAsObjectByKey("AppFolderName").ToString());

                if (!_fileDirectory.Exists())
                {
                    Directory.CreateDirectory(_fileDirectory.AbsolutePath);
                }

                System.IO.File.WriteAllBytes(System.IO.Path.Combine(_fileDirectory.Path, documentName), content);

                var documentFileSaved = new FileInformation
                {
                    FileName = documentName,
                    FilePath = _fileDirectory.Path
                };

                _lastDownloadedFileName = documentName;
                _lastDownloadedFilePath = _fileDirectory.Path;

                // TrySetResult returns true because the source was just created, so after a
                // successful write the task holds true.
                return Task.FromResult(_tcs.TrySetResult(documentFileSaved));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public bool IsFileExists(string path, string documentName)
        {
            try
            {
                // FileInfo.Exists is false for a directory, so only files count.
                var file = new System.IO.FileInfo(System.IO.Path.Combine(path, documentName));

                return file.Exists;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void ViewDocumentFromLocal(string name)
        {
            // Rebuilds and if needed creates the app folder, then opens the named file the same
            // way ShowDocumentFile does.
            _fileDirectory = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads), ApplicationSettings.GetValueAsObjectByKey("AppFolderName").ToString());

            if (!_fileDirectory.Exists())
                _fileDirectory.Mkdirs();

            var uri = Android.Net.Uri.Parse("file://" + System.IO.Path.Combine(_fileDirectory.AbsolutePath, name));
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, FileHelper.GetMimeType(name));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
            try
            {
                MainActivity.Instance.StartActivity(Intent.CreateChooser(intent, "Select App"));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
    }
}
