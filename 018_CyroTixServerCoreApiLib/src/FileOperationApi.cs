/*
 * Carries out file and folder operations on the local file system through System.IO. When
 * relToDataPath is true, each path is joined to the install's data folder obtained from IAdminApi
 * and rejected if it resolves outside that folder. The listing methods return an empty array for a
 * missing folder; the other methods let System.IO exceptions reach the caller. CollectServerLogs
 * zips the server log folder into a temp file and returns its bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Util;

namespace CyroTix.Server.CoreApi.Lib
{
  public class FileOperationApi : IFileOperationApi
  {
    #region File Operations

    public bool FileExists(string path, bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      return File.Exists(path);
    }

    public bool DirectoryExists(string path, bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      return Directory.Exists(path);
    }

    /// <summary>
    /// searchPattern may list several patterns separated by '|'. Each is searched in turn and the
    /// results are joined in pattern order, so "*.png|*.jpg" returns PNGs then JPGs, and a file
    /// matching both patterns appears twice.
    /// </summary>
    public string[] GetFiles(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly,
     bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      if (!Directory.Exists(path)) { return new string[] { }; }

      var patterns = searchPattern.Split(new char[] { '|' });
      var result = new List<string>();

      foreach (var pattern in patterns)
      {
        result.AddRange(Directory.GetFiles(path, pattern, searchOption));
      }
      return result.ToArray();

    }

    /// <summary>
    /// Unlike GetFiles, the pattern is passed on as one pattern, without splitting on '|'.
    /// </summary>
    public string[] GetDirectories(string path, string searchPattern = "*",
      SearchOption searchOption = SearchOption.TopDirectoryOnly,
      bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      return Directory.Exists(path)
        ? Directory.GetDirectories(path, searchPattern, searchOption)
        : new string[] { };
    }

    public byte[] FileReadAllBytes(string path, bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      return File.ReadAllBytes(path);
    }

    /// <summary>
    /// Returns the whole file as a single string, not as separate lines.
    /// </summary>
    public string FileReadAllLines(string path, bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      return File.ReadAllText(path);
    }

    /// <summary>
    /// Creates the parent folder first, so writing into a new subfolder works.
    /// </summary>
    public void FileWriteAllText(string path, string content, bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }

      var dir = Directory.GetParent(path).FullName;
      if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); }

      File.WriteAllText(path, content, Encoding.UTF8);
    }

    public void CopyFile(string sourceFileName, string destFileName, bool overwrite,
      bool relToDataPath = false)
    {
      if (relToDataPath)
      {
        sourceFileName = CombineWithDataPath(sourceFileName);
        destFileName = CombineWithDataPath(destFileName);
      }

      // Creates the destination folder if needed. With overwrite false, an existing destination
      // still makes File.Copy throw.
      Directory.CreateDirectory(Path.GetDirectoryName(destFileName));
      File.Copy(sourceFileName, destFileName, overwrite);
    }



    public void FileReplace(string sourceFileName, string destFileName, bool relToDataPath = false)
    {
      if (relToDataPath)
      {
        sourceFileName = CombineWithDataPath(sourceFileName);
        destFileName = CombineWithDataPath(destFileName);
      }

      // File.Replace with no backup needs both files to exist, and the source is gone afterwards.
      File.Replace(sourceFileName, destFileName, null);

    }

    public void FileMoveTo(string sourceFileName, string destFileName, bool relToDataPath = false)
    {
      if (relToDataPath)
      {
        sourceFileName = CombineWithDataPath(sourceFileName);
        destFileName = CombineWithDataPath(destFileName);
      }

      // A missing source is silently ignored. An existing destination is replaced with
      // File.Replace, because File.Move would throw.
      if (File.Exists(sourceFileName))
      {
        if (File.Exists(destFileName)) { File.Replace(sourceFileName, destFileName, null); }
        else
        {
          File.Move(sourceFileName, destFileName);
        }
      }

    }

    public void CreateDirectory(string path, bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      Directory.CreateDirectory(path);
    }

    public void DeleteDirectory(string path, bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      Directory.Delete(path, true);
    }

    public void DeleteFile(string path, bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      File.Delete(path);
    }

    /// <summary>
    /// Writes to the given path as is and overwrites an existing file; its folder must already
    /// exist.
    /// </summary>
    public void CopyLocalFileToServer(byte[] data, string destFileName, bool relToDataPath = false)
    {
      if (relToDataPath) { destFileName = CombineWithDataPath(destFileName); }
      File.WriteAllBytes(destFileName, data);
    }

    public void FileWriteAllBytes(string path, byte[] content, bool relToDataPath = false)
    {
      if (relToDataPath) { path = CombineWithDataPath(path); }
      File.WriteAllBytes(path, content);
    }

    /// <summary>
    /// Turns the unique name from GetTempFileName into a folder, so tmp1A2B.tmp becomes the folder
    /// tmp1A2B in the temp path. The placeholder file is then deleted.
    /// </summary>
    public string GetTempFolder()
    {
      var tempFile = Path.GetTempFileName();
      var dir = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(tempFile));
      Directory.CreateDirectory(dir);
      File.Delete(tempFile);
      return dir;
    }

    public bool DirectoryCopy(string path, string destPath, bool overwrite, bool relToDataPath = false)
    {
      if (relToDataPath)
      {
        path = CombineWithDataPath(path);
        destPath = CombineWithDataPath(destPath);
      }

      // Returns false and copies nothing when the destination exists and overwrite is false.
      if (Directory.Exists(destPath) && !overwrite) { return false; }
      DirectoryUtil.CopyDirectory(path, destPath, false, false, null, null, true);
      return true;
    }

    public void DirectoryMove(string path, string destPath, bool relToDataPath = false)
    {
      if (relToDataPath)
      {
        path = CombineWithDataPath(path);
        destPath = CombineWithDataPath(destPath);
      }

      Directory.Move(path, destPath);
    }
    public byte[] CollectServerLogs()
    {
      // The temp file name serves as the zip target. The zip is read back and deleted, with both
      // paths used as is.
      var filename = Path.GetTempFileName();
      CollectAllLogs(filename, null, CallableFactory.Call<IAdminApi>().GetServerFileLogPath());
      var data = FileReadAllBytes(filename);
      DeleteFile(filename);
      return data;
    }

    /// <summary>
    /// Without a log folder, zips CyroTix\Log under the temp path. The names done, bak, backup and
    /// keep are passed to the zipper with the folder.
    /// </summary>
    public static void CollectAllLogs(string destZipfileName, string zipPassword = null, string logFolder = null)
    {

      if (string.IsNullOrEmpty(logFolder))
      {
        logFolder = Path.Combine(Path.GetTempPath(), "CyroTix", "Log");
      }
      UnityBase.Resolve<IZipperService>().CompressFolder(logFolder, destZipfileName, zipPassword,
        true, new List<string>() { "done", "bak", "backup", "keep" });

    }

    /// <summary>
    /// Example with data path D:\data: img\a.png becomes D:\data\img\a.png and passes, while ..\x
    /// resolves to D:\x and throws. A rooted path such as C:\x replaces the data path in
    /// Path.Combine and also throws. Trailing separators are trimmed, and a separator is added
    /// before StartsWith so that D:\database is not accepted. Case is ignored, and an empty data
    /// path is checked against the current folder. The combined path is returned without
    /// normalizing.
    /// </summary>
    private static string CombineWithDataPath(string path)
    {
      var dataPath = CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread());
      var combined = Path.Combine(dataPath, path);
      var basePath = Path.GetFullPath(string.IsNullOrEmpty(dataPath) ? "." : dataPath)
        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      var fullPath = Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined);
      if (!fullPath.Equals(basePath, StringComparison.OrdinalIgnoreCase)
          && !fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
      {
        throw new UnauthorizedAccessException("path is outside of the data folder");
      }
      return combined;
    }
    #endregion
  }
}
