/*
 * Implements IFileOperationApi by forwarding each call to an injected IProxy through FakeInvoke,
 * naming the method with nameof and packing its arguments in declaration order into an object
 * array. Results are cast back to the declared type. Array and string results may be null, but
 * bool results are unboxed, so a null or differently typed return throws there. No file is touched
 * by this class.
 */
using System.IO;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.CoreApi.Lib
{
  public class FileOperationApiMockUp : IFileOperationApi
  {
    /// <summary>
    /// Set by the constructor and used by every method.
    /// </summary>
    private IProxy _proxy;

    public FileOperationApiMockUp(IProxy proxy)
    {
      _proxy = proxy;
    }

    /// <summary>
    /// These parameters have no default values, so calls typed as this class must pass every
    /// argument, including relToDataPath.
    /// </summary>
    public bool FileExists(string path, bool relToDataPath)
    {
      return (bool)_proxy.FakeInvoke(nameof(FileExists), new object[] { path, relToDataPath });
    }

    public string FileReadAllLines(string path, bool relToDataPath)
    {
      return (string)_proxy.FakeInvoke(nameof(FileReadAllLines), new object[] { path, relToDataPath });
    }

    public bool DirectoryExists(string path, bool relToDataPath)
    {
      return (bool)_proxy.FakeInvoke(nameof(DirectoryExists), new object[] { path, relToDataPath });
    }

    public string[] GetFiles(string path, string searchPattern, SearchOption searchOption, bool relToDataPath)
    {
      // The SearchOption value is boxed into the array between the pattern and relToDataPath.
      return (string[])_proxy.FakeInvoke(nameof(GetFiles), new object[] { path, searchPattern, searchOption, relToDataPath });
    }

    public string[] GetDirectories(string path, string searchPattern, SearchOption searchOption, bool relToDataPath)
    {
      return (string[])_proxy.FakeInvoke(nameof(GetDirectories), new object[] { path, searchPattern, searchOption, relToDataPath });
    }

    public byte[] FileReadAllBytes(string path, bool relToDataPath)
    {
      return (byte[])_proxy.FakeInvoke(nameof(FileReadAllBytes), new object[] { path, relToDataPath });
    }

    public void FileWriteAllText(string path, string content, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(FileWriteAllText), new object[] { path, content, relToDataPath });
    }

    public void CopyFile(string sourceFileNamen, string destFileName, bool overwrite, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(CopyFile), new object[] { sourceFileNamen, destFileName, overwrite, relToDataPath });
    }

    public void FileReplace(string sourceFileName, string destFileName, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(FileReplace), new object[] { sourceFileName, destFileName, relToDataPath });
    }

    public void FileMoveTo(string sourceFileName, string destFileName, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(FileMoveTo), new object[] { sourceFileName, destFileName, relToDataPath });
    }

    public void CreateDirectory(string path, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(CreateDirectory), new object[] { path, relToDataPath });
    }

    public void DeleteDirectory(string path, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(DeleteDirectory), new object[] { path, relToDataPath });
    }

    public void DeleteFile(string path, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(DeleteFile), new object[] { path, relToDataPath });
    }

    /// <summary>
    /// The data array itself goes into the argument array; nothing is written locally.
    /// </summary>
    public void CopyLocalFileToServer(byte[] data, string destFileName, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(CopyLocalFileToServer), new object[] { data, destFileName, relToDataPath });
    }

    public void FileWriteAllBytes(string path, byte[] content, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(FileWriteAllBytes), new object[] { path, content, relToDataPath });
    }

    /// <summary>
    /// Sends an empty argument array, so the folder name comes entirely from the proxy.
    /// </summary>
    public string GetTempFolder()
    {
      return (string)_proxy.FakeInvoke(nameof(GetTempFolder), new object[] { });
    }

    public bool DirectoryCopy(string path, string destPath, bool overwrite, bool relToDataPath)
    {
      return (bool)_proxy.FakeInvoke(nameof(DirectoryCopy), new object[] { path, destPath, overwrite, relToDataPath });
    }

    public void DirectoryMove(string path, string destPath, bool relToDataPath)
    {
      _proxy.FakeInvoke(nameof(DirectoryMove), new object[] { path, destPath, relToDataPath });
    }


    /// <summary>
    /// The log bytes come from the proxy as is, and a null result passes through as null.
    /// </summary>
    public byte[] CollectServerLogs()
    {
      return  (byte[])_proxy.FakeInvoke(nameof(CollectServerLogs), new object[] { });
    }
  }
}
