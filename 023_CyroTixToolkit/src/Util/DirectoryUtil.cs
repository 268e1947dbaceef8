using System;
using System.IO;
using System.Linq;

namespace CyroTix.Toolkit.Util
{
    /// <summary>
    /// Helpers for whole directories.
    /// </summary>
    public static class DirectoryUtil
    {
        /// <summary>
        /// Copies the files of <paramref name="sourceDir"/> into <paramref name="destDir"/> (created when missing) and,
        /// unless <paramref name="topDirectoryOnly"/>, its subdirectories the same way.
        /// </summary>
        /// <param name="sourceDir">directory to copy</param>
        /// <param name="destDir">target directory</param>
        /// <param name="topDirectoryOnly">copy only the files directly in the source directory</param>
        /// <param name="skipHiddenFiles">leave out hidden files</param>
        /// <param name="excludedExtensions">file extensions (with dot) that are not copied, null for none</param>
        /// <param name="excludedDirectoryNames">names of subdirectories that are not copied, null for none</param>
        /// <param name="overwrite">overwrite files that exist in the target; otherwise those are kept</param>
        public static void CopyDirectory(string sourceDir, string destDir, bool topDirectoryOnly, bool skipHiddenFiles,
                                         string[] excludedExtensions, string[] excludedDirectoryNames, bool overwrite)
        {
            var source = new DirectoryInfo(sourceDir);
            if (!source.Exists)
                throw new DirectoryNotFoundException("source directory not found: " + sourceDir);

            Directory.CreateDirectory(destDir);

            foreach (var file in source.GetFiles())
            {
                if (skipHiddenFiles && (file.Attributes & FileAttributes.Hidden) != 0)
                    continue;
                if (excludedExtensions != null && excludedExtensions.Any(e => string.Equals(e, file.Extension, StringComparison.OrdinalIgnoreCase)))
                    continue;

                var target = Path.Combine(destDir, file.Name);
                if (overwrite || !File.Exists(target))
                    file.CopyTo(target, overwrite);
            }

            if (topDirectoryOnly)
                return;

            foreach (var dir in source.GetDirectories())
            {
                if (excludedDirectoryNames != null && excludedDirectoryNames.Any(n => string.Equals(n, dir.Name, StringComparison.OrdinalIgnoreCase)))
                    continue;
                CopyDirectory(dir.FullName, Path.Combine(destDir, dir.Name), false, skipHiddenFiles, excludedExtensions, excludedDirectoryNames, overwrite);
            }
        }
    }
}
