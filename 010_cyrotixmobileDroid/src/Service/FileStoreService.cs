/*
 * Keeps files in a folder under the personal directory, built from an install id and a substore
 * name, and creates that folder at construction. Every operation combines the given file name with
 * that folder. Returned streams are open, and the caller owns and disposes them.
 */
using CyroTix.Mobile.Interface.Service;
using System;
using System.IO;
using CyroTix.Toolkit.FileStore;

namespace cyrotix.mobile.Droid.Service
{
  public class FileStoreService : IFileStore
  {
    public FileStoreService(string installId, string substore)
    {
      this._installId = installId;
      this._substore = substore;

      // For example, install id "a" and substore "ImageCache" give Personal/a/ImageCache.
      _folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), this._installId, this._substore);
      if (!Directory.Exists(_folderPath))
      {
        Directory.CreateDirectory(_folderPath);
      }
    }

    public Stream LoadFileStreamForReadAsync(string filename)
    {
      var pathname = Path.Combine(_folderPath, filename);
      try
      {
        // A missing file is created empty, and that new stream is returned instead of an error.
        if (!File.Exists(pathname))
        {
          return File.Create(pathname);
        }

        return File.Open(pathname, FileMode.Open, FileAccess.Read, FileShare.Read);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public Stream LoadFileStreamForWriteAsync(string filename)
    {
      var pathname = Path.Combine(_folderPath, filename);
      try
      {
        if (!File.Exists(pathname))
        {
          return File.Create(pathname);
        }

        // An existing file is truncated on open, so writing fewer bytes than before leaves no old
        // tail in place.
        return File.Open(pathname, FileMode.Truncate, FileAccess.Write, FileShare.Read);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// DateTime.MinValue stands for both a missing file and any error, so it compares as older than
    /// any real write time.
    /// </summary>
    public DateTime GetLastFileWriteDate(string filename)
    {
      try
      {
        var pathname = Path.Combine(_folderPath, filename);
        if (!File.Exists(pathname))
        {
          return DateTime.MinValue;
        }

        // File.GetLastWriteTime reports the time in local time.
        return File.GetLastWriteTime(pathname);
      }
      catch (Exception)
      {
        return DateTime.MinValue;
      }
    }

    public bool Exists(string fileName)
    {
      var pathname = Path.Combine(_folderPath, fileName);
      if (File.Exists(pathname))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns true even when the file did not exist, because File.Delete does not throw for a
    /// missing file; it returns false only on an exception.
    /// </summary>
    public bool Delete(string fileName)
    {
      try
      {
        var pathname = Path.Combine(_folderPath, fileName);
        File.Delete(pathname);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Entries are full paths inside the folder, not bare file names.
    /// </summary>
    public string[] ListFiles()
    {
      return Directory.GetFiles(_folderPath);
    }

    public void ClearStore()
    {

    }

    private string _installId, _substore;

    private readonly string _folderPath;
  }
}
