/*
 * Builds a DefDbWorld from the "db" subfolder of the given path, reading files through the file
 * operation API obtained from CallableFactory. It returns null when that folder does not exist.
 * Otherwise each top-level "*.defdb" file is read fully into memory, XML-deserialized as a DbDef,
 * and its DefDb is added to the world in the order GetFiles returns them. Any failure along the
 * way is rethrown as a new Exception whose message starts with "Unable to load DefDbs: ".
 */
using System;
using System.IO;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Package.Helper
{
    public class DefDbWorldFactory
    {
        public static DefDbWorld LoadDefDbs(string path)
        {
            try
            {
                var defDbWorld = new DefDbWorld();
                // For a path of "pkg\\1", this gives "pkg\\1\\db"; subfolders of it are not
                // searched.
                string baseDefDbxPath = Path.Combine(path, "db");

                if (
                    !CallableFactory
                         .Call<IFileOperationApi>()
                         .DirectoryExists(
                             baseDefDbxPath,
                             false))
                {
                    // A missing db folder gives null, not an empty world, so callers must check
                    // for null.
                    return null;
                }

                string[] defDbFiles =
                    CallableFactory
                        .Call<IFileOperationApi>().GetFiles(baseDefDbxPath,
                                                  "*.defdb",
                                                  SearchOption.
                                                      TopDirectoryOnly,
                                                  false);

                foreach (
                    string filePath in
                        defDbFiles)
                {
                    using (var stream = new MemoryStream(CallableFactory.Call<IFileOperationApi>().FileReadAllBytes(filePath,
                            false)))
                    {
                        var tmpDefDbxView = XmlSerializerCache.Deserialize<DbDef>(stream);

                        defDbWorld.Add(tmpDefDbxView.DefDb);
                    }

                }

                return defDbWorld;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load DefDbs: " + ex.Message);
            }
        }
    }
}
