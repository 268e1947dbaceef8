/*
 * Loads package library assemblies on demand. The static constructor hooks AssemblyResolve once,
 * so any first use of the class registers it. For requested names that match the brick lib
 * pattern, the handler loads a cached copy under ApplicationData, or downloads the bytes through
 * the dynamic resolver API when no local file exists or the server reports a newer change.
 * InstallId must be set before any resolve because it is part of the cache path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Callable;
using ZalroNor.ServerAPI.DynamicResolver;

namespace ZalroNor
{
    public static class AppRuntimePackageLibResolver
    {
        /// <summary>
        /// Captures the digits before ".brick.lib" as the package id: "Orders.12.brick.lib,
        /// Version=…" gives 12.
        /// </summary>
        public static Regex BrickDllRegex = new Regex(@".*\.([0-9]+).brick.lib", RegexOptions.Compiled);

        public static string InstallId { get; set; }

        /// <summary>
        /// Keeps repeated RegisterResolver calls from subscribing the handler more than once.
        /// </summary>
        private static bool _registered = false;

        static AppRuntimePackageLibResolver()
        {
            RegisterResolver();
        }

        public static void RegisterResolver()
        {
            if (!_registered)
            {
                _registered = true;
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            }
        }

        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var match = BrickDllRegex.Match(args.Name);
            // Names that do not match return null, so other resolvers or the default lookup can
            // handle them.
            if (!match.Success)
                return null;

            LogWrapper.Write("trying to load brick dll: " + args.Name, LogCategories.Brick);

            var pkgId = int.Parse(match.Groups[1].Value);

            // match.Value is only the matched part of the assembly name, so "Orders.12.brick.lib,
            // Version=…" becomes "Orders.12.brick.lib.dll".
            var fileName = match.Value + ".dll";
            var localFileName = GetLocalName(pkgId, fileName);
            LogWrapper.Write("brick dll local path is: " + localFileName, LogCategories.Brick);
            if (!File.Exists(localFileName))
            {
                return CopyFromRemoteAndLoad(localFileName, fileName, pkgId);
            }
            else
            {
                var serverTime = CallableFactory.Call<IDynamicResolverApi>().GetLastChange(fileName, pkgId);
                var localTime = File.GetLastWriteTime(localFileName);
                LogWrapper.Write($"brick dll local path exists, compare local and servertime: {localTime} - {serverTime}", LogCategories.Brick);
                // The local copy is replaced only when the server's last change is newer than the
                // file's last write time.
                if (serverTime > localTime)
                {
                    return CopyFromRemoteAndLoad(localFileName, fileName, pkgId);
                }
                else
                {
                    LogWrapper.Write("loading local version because it is up to date: " + localFileName, LogCategories.Brick);
                    return Assembly.LoadFile(localFileName);
                }
            }
        }
        private static Assembly CopyFromRemoteAndLoad(string localFileName, string fileName, int pkgId)
        {
            LogWrapper.Write($"copying brick dll from server: {localFileName},{fileName},{pkgId}", LogCategories.Brick);
            // Downloads the bytes first, so a failed download throws before anything is written.
            var dll = CallableFactory.Call<IDynamicResolverApi>().LoadDll(fileName, pkgId);

            try
            {
                var localDir = Path.GetDirectoryName(localFileName);
                if (!Directory.Exists(localDir))
                    Directory.CreateDirectory(localDir);

                File.WriteAllBytes(localFileName, dll);
                return Assembly.LoadFile(localFileName);
            }
            catch (IOException)
            {
                // An IOException while creating the folder, writing or loading the file falls back
                // to loading the downloaded bytes directly from memory.
                LogWrapper.Write($"unable to write dll to local path: {localFileName} -> loading it from memory", LogCategories.Brick);

                return Assembly.Load(dll);
            }
        }

        private static string GetLocalName(int pkgId, string fileName)
        {
            // Builds ApplicationData\CyroTix\<translated app
            // name>\LibCache\<InstallId>\<pkgId>\<fileName>. A null InstallId makes Path.Combine
            // throw.
            var localPath = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "CyroTix",
                LangHelper.T("@APPNAME@"), "LibCache", InstallId, pkgId.ToString(), fileName);

            return localPath;
        }
    }
}
