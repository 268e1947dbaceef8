/*
 * Keeps files in a per-install, per-store folder under the temp path, which is created on
 * construction, and maps each file name to a path inside it for existence checks, stream opening,
 * listing, dating and deletion. ClearStore empties the folder while keeping its path usable.
 */
namespace CyroTix.Toolkit.FileStore
{
    using System;
    using System.IO;

    using CyroTix.Framework;
    using CyroTix.Framework.Logging;

    public class DesktopFileStore : IFileStore
    {
        private readonly string _installId;

        private readonly string _storeFolder;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="DesktopFileStore"/> Klasse.
        /// </summary>
        public DesktopFileStore(string installId, string storeName)
        {
            // Both values become folder names below the temp path, so empty values are rejected
            // before any folder is created.
            if (string.IsNullOrEmpty(installId))
            {
                throw new ArgumentException("may never be null or empty", nameof(installId));
            }

            if (string.IsNullOrEmpty(storeName))
            {
                throw new ArgumentException("may never be null or empty", nameof(storeName));
            }

            this._installId = installId;
            this._storeFolder = storeName;

            // StorePath is fixed here and never changes; CreateDirectory also makes any missing
            // parent folders.
            this.StorePath = this.GetSubFolder();
            if (!Directory.Exists(this.StorePath))
            {
                Directory.CreateDirectory(this.StorePath);
            }
        }

        /// <summary>
        /// Löscht alle in diesem Store verwalteten Dateien.
        /// </summary>
        public void ClearStore()
        {
            // The store folder is first renamed to a random sibling, then that renamed folder is
            // deleted recursively and an empty store folder is created, so the store path is free
            // again as soon as the rename succeeds.
            var tempFolderName = Guid.NewGuid().ToString();
            var oldFolderPath = Path.Combine(Path.GetDirectoryName(this.StorePath), tempFolderName);
            try
            {
                Directory.Move(this.StorePath, oldFolderPath);
                Directory.Delete(oldFolderPath, true);
                Directory.CreateDirectory(this.StorePath);
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, and the steps after the failing one do not
                // run.
                LogWrapper.LogException(e, "unable to clear filestore: " + this.StorePath);
            }
        }

        /// <inheritdoc />
        public bool Delete(string fileName)
        {
            // Returns true whether or not the file existed; an error from File.Delete is not
            // caught.
            var filePath = this.GetPath(fileName);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            return true;
        }

        /// <inheritdoc />
        public string StorePath { get; }

        /// <inheritdoc />
        public bool Exists(string fileName)
        {
            return File.Exists(this.GetPath(fileName));
        }

        /// <inheritdoc />
        public DateTime GetLastFileWriteDate(string fileName)
        {
            // Returns the last write time in UTC, not local time.
            return File.GetLastWriteTimeUtc(this.GetPath(fileName));
        }

        /// <inheritdoc />
        public string[] ListFiles()
        {
            // Returns full paths of the files directly in the store folder, not bare names and not
            // files in subfolders.
            return Directory.GetFiles(this.StorePath);
        }

        /// <inheritdoc />
        public Stream LoadFileStreamForReadAsync(string filename)
        {
            // Opens the file for reading and hands the open stream to the caller, who must dispose
            // it; a missing file throws from File.OpenRead.
            return File.OpenRead(this.GetPath(filename));
        }

        /// <inheritdoc />
        public Stream LoadFileStreamForWriteAsync(string filename)
        {
            // An existing file is truncated, so writing less than the old content leaves no old
            // tail in the file.
            return File.Open(this.GetPath(filename), FileMode.Create, FileAccess.Write);
        }

        private string GetPath(string fileName)
        {
            return Path.Combine(this.StorePath, fileName);
        }

        private string GetSubFolder()
        {
            // Combines the temp path, a fixed product folder, the install id and the store name,
            // so stores with different ids or names do not share a folder.
            return Path.Combine(Path.GetTempPath(), "CyroTix", this._installId, this._storeFolder);
        }
    }
}
