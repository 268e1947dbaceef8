/*
 * Serves package assemblies to callers. LoadDll returns a file's bytes, and GetLastChange returns
 * that file's last write time in UTC. Both read from the Packages/<packageId>/Assemblies folder
 * under the data path of the install id taken from the current thread's security token.
 */
using System;
using System.IO;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;


namespace ZalroNor.ServerAPI.DynamicResolver
{
    public class DynamicResolverApi : IDynamicResolverApi
    {
        public DateTime GetLastChange(string dll, int packageId)
        {
            var dataPath = CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread());
            // the dll name is reduced to a file name here, as in LoadDll.
            dll = Path.GetFileName(dll);
            // If the file does not exist, GetLastWriteTimeUtc returns a fixed placeholder time
            // instead of throwing, whereas LoadDll's ReadAllBytes throws.
            return File.GetLastWriteTimeUtc(Path.Combine(dataPath, GetServerDllPath(dll, packageId)));
        }

        public byte[] LoadDll(string dll, int packageId)
        {
            // GetFileName drops any directory part, so "sub\\a.dll" becomes "a.dll" and only files
            // directly in the assemblies folder are read.
            dll = Path.GetFileName(dll);
            return File.ReadAllBytes(GetServerDllPath(dll, packageId));
        }

        private static string GetServerDllPath(string dll, int packageId)
        {
            var dataPath = CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread());
            // With data path D, package 12 and "a.dll", the result is
            // D\Packages\12\Assemblies\a.dll.
            return Path.Combine(dataPath, "Packages", packageId.ToString(), "Assemblies", dll);
        }
    }
}
