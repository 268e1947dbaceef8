/*
 * Stands in for the web package editor by sending each call through the injected proxy's
 * FakeInvoke, with the current method's name from reflection and the arguments packed in declared
 * order. Methods with a result cast what FakeInvoke returns to the interface's type, and void
 * methods discard it. No argument is checked or changed here, and no defaults are declared, so
 * calls made through this class type must pass every argument.
 */
namespace CyroTix.Server.VfmApi.Lib.Web
{
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using CyroTix.Server.VfmApi.Lib.Model;
    using CyroTix.Server.Network.Lib.Callable;

    public class  WebPackageEditorApiMockUp : IWebPackageEditorApi
    {
        private IProxy _proxy;

        public WebPackageEditorApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public List<DirectoryInfo> GetWebFolders(int pkgId, string folderPath, SearchOption searchOption)
        {
            // FakeInvoke receives only the name and values, so the array order is the sole link to
            // each parameter.
            return (List<DirectoryInfo>)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { pkgId, folderPath, searchOption });
        }

        public Dictionary<int, Dictionary<string, WebFolderInfo>> GetWebFoldersAndFilesForAllPackages(string installId)
        {
            // The cast needs exactly this nested dictionary type back; a null install id is passed
            // on unchanged.
            return (Dictionary<int, Dictionary<string, WebFolderInfo>>)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { installId });
        }
        public void CreateWebFolder(int packageId, string foldePath)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, foldePath });
        }

        public void DeleteWebFolder(int packageId, string folderPath)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, folderPath });
        }

        public void RenameWebFolder(int packageId, string oldFolderPath, string newFolderPath)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, oldFolderPath, newFolderPath });
        }

        public List<WebFile> GetWebFiles(int packageId, string folderPath, SearchOption searchOption)
        {
            // A null result passes through the reference cast as null.
            return (List<WebFile>)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, folderPath, searchOption });
        }

        public WebFile GetWebFile(int packageId, string filePath)
        {
            return (WebFile)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, filePath });
        }

        public string GetWebFileContent(string filePath)
        {
            return (string)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { filePath });
        }

        public void SaveWebFile(int packageId, string filePath, string content)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, filePath, content });
        }

        public void DeleteWebFile(int packageId, string filePath)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, filePath });
        }

        public void RenameWebFile(int packageId, string oldFilePath, string newFilePath)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, oldFilePath, newFilePath });
        }

        public void CopyWebFile(int packageId, string oldFilePath, string newFilePath)
        {
            _proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, oldFilePath, newFilePath });
        }

        public bool CheckForSystemFiles(int packageId, string folderPath, SearchOption searchOption)
        {
            // Unboxing to bool throws on a null result and on any value that is not a boxed bool.
            return (bool)_proxy.FakeInvoke(MethodInfo.GetCurrentMethod().Name, new object[] { packageId, folderPath, searchOption });
        }
    }
}
