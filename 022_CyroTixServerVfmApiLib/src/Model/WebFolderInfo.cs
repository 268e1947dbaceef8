/*
 * Pairs one folder's immediate subfolders with its web files, as the package web editor fills it
 * for each folder it lists.
 */
namespace CyroTix.Server.VfmApi.Lib.Model
{
    using CyroTix.Framework.Serialization;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using CyroTix.Server.VfmApi.Lib.Web;

    [Serializable]
    [LanronoSerializable]
    public class WebFolderInfo
    {
        public List<DirectoryInfo> SubFolders;
        public List<WebFile> Files;
    }
}
