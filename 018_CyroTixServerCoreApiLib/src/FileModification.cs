/*
 * Serializable description of one file: its size, folder, name and last modification time.
 */
using System;

namespace CyroTix.Server.CoreApi.Lib
{
  [Serializable]
  public class FileModification
  {
    public long Size { get; set; }
    public string FolderName { get; set; }
    public string FileName { get; set; }
    public DateTime FileModified { get; set; } 
  }
}
