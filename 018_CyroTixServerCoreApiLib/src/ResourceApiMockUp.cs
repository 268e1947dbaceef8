/*
 * Implements IResourceApi over an IProxy. Each member sends its own name as a string, plus its
 * arguments in parameter order, to FakeInvoke and casts the result. Resources are addressed by
 * package id, folder name and FileSurrogate; the install-wide queries also take an install id. The
 * cast is the only local logic. A result of the wrong runtime type raises InvalidCastException,
 * and for the bool-returning members a null result fails when unboxed.
 */
using System.Collections.Generic;
using CyroTix.Server.CoreApi.Model;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Server.CoreApi.Lib
{
    public class ResourceApiMockUp : IResourceApi
    {
        private readonly IProxy _proxy;
        public ResourceApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }


        public FileSurrogate[] AllResources(int pkgId, string foldername, bool getEssentialsOnly, string[] allowedExtensions)
        {
            // allowedExtensions is passed on as one array argument; the filtering itself is not
            // done here.
            return (FileSurrogate[])_proxy.FakeInvoke("AllResources",pkgId,foldername,getEssentialsOnly,allowedExtensions);
        }

        public FileSurrogate GetResource(int pkgId, string filename, bool getEssentialsOnly)
        {
            return (FileSurrogate)_proxy.FakeInvoke("GetResource",pkgId,filename,getEssentialsOnly);
        }

        public void ResourceWrite(int pkgId, string folderName, FileSurrogate file)
        {
            _proxy.FakeInvoke("ResourceWrite",pkgId,folderName,file);
        }

        public void ResourceRename(int pkgId, FileSurrogate file, string newFileName, string folderName)
        {
            // Arguments go out positionally, so file comes before newFileName and folderName
            // exactly as declared. Reordering the parameters changes what the proxy receives.
            _proxy.FakeInvoke("ResourceRename",pkgId, file, newFileName, folderName);
        }

        public void ResourceDelete(int pkgId, string foldername, FileSurrogate file)
        {
            _proxy.FakeInvoke("ResourceDelete",pkgId,foldername,file);
        }

        public void AddResourceFolder(int pkgId, string newFoldername, string foldername)
        {
            _proxy.FakeInvoke("AddResourceFolder",pkgId, newFoldername, foldername);
        }

        public string[] GetFolders(int pkgId, string foldername)
        {
            return(string[])_proxy.FakeInvoke("GetFolders",pkgId, foldername);
        }

        public Dictionary<int, ResourceFolderItem[]> GetFoldersForAllPackages(string installId)
        {
            // The cast needs the result to be a Dictionary<int, ResourceFolderItem[]> itself; a
            // null result passes through as null.
            return (Dictionary<int, ResourceFolderItem[]>)_proxy.FakeInvoke("GetFoldersForAllPackages",installId);
        }

        public void RenameFolder(int pkgId, string newFolderName, string oldFolderName, string parentFolderNames)
        {
            // newFolderName is sent before oldFolderName, and parentFolderNames comes last as a
            // single string.
            _proxy.FakeInvoke("RenameFolder",pkgId,newFolderName,oldFolderName,parentFolderNames);
        }

        public bool DeleteFolder(int pkgId, string foldername)
        {
            // Unboxing to bool means a null result throws NullReferenceException instead of
            // reading as false.
            return (bool)_proxy.FakeInvoke("DeleteFolder", pkgId, foldername);
        }

        public bool ResourceExist(int pkgId, FileSurrogate file, string foldername)
        {
            return (bool)_proxy.FakeInvoke("ResourceExist", pkgId, file, foldername);
        }

        public bool HasResources(int pkgId, string foldername)
        {
            return (bool)_proxy.FakeInvoke("HasResources", pkgId, foldername);
        }

        public List<int> AllPackagesWithResourceFolder(string foldername, string installId)
        {
            // Needs an actual List<int> instance; an int[] returned by the proxy would fail the
            // cast.
            return (List<int>)_proxy.FakeInvoke("AllPackagesWithResourceFolder", foldername,installId);
        }

        public string InternalGetFullResourcePath(int pkgId, string foldername)
        {
            return (string)_proxy.FakeInvoke("InternalGetFullResourcePath", pkgId, foldername);
        }

        public string GetResourceFolderHash(int pkgId, string foldername, string installId)
        {
            // The install id is sent last, after package id and folder name.
            return (string)_proxy.FakeInvoke("GetResourceFolderHash", pkgId, foldername,installId);
        }
    }
}
