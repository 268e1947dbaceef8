using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using log4net;

namespace CyroTix.Toolkit.Util
{
    /// <summary>
    /// Contract for creating, reading and extending zip archives, with optional passwords.
    /// </summary>
    public interface IZipperService
    {
        /// <summary>
        /// Raised for each file that is written into an archive.
        /// </summary>
        event ZipperEventHandler FileAddedToZip;

        /// <summary>
        /// All options are optional; null lists and zero for the algorithm and compression level
        /// leave those settings at their defaults.
        /// </summary>
        void CompressFolder(string pathDirectory, string packageDestFile, string password = null, bool globalExceptions = false, List<string> dirExceptions = null, List<string> fileExceptions = null, List<Func<string, string, string>> fileContentsUpdaters = null,
            int encryptionAlgorithm = 0, int compressionLevel = 0);
        void CompressFile(string filePath);
        void CompressFolderNative(string sourceDirectory, string zipFilePath);
        /// <summary>
        /// Returns one reader per archive entry; the caller owns the readers and must dispose them.
        /// </summary>
        List<StreamReader> ExtractPackage(Stream zipStream);
        void ExtractPackage(Stream zipStream, string destPath, bool overwrite);
        List<StreamReader> ExtractPackage(string packagePath);
        void ExtractPackage(string packagePath, string destPath, bool overwrite, string zipPassword = null);
        void AddFile(string zipFile, string filePath, string pathInZipFile = null, string password = null);
        /// <summary>
        /// Matches the entry name using strCompare, which is ordinal and so case-sensitive unless
        /// another comparison is passed.
        /// </summary>
        string ExtractFile(string zipName, string fileToExtract, StringComparison strCompare = StringComparison.Ordinal,
            string password = null);
        void ExtractFile(string zipName, string fileToExtract, string locationToExtract, bool overrideExisting = true, StringComparison strCompare = StringComparison.Ordinal,
            string password = null);
        /// <summary>
        /// Returns the archive in memory instead of writing a file; the caller disposes the stream.
        /// </summary>
        MemoryStream CompressFolder(string pathDirectory);
        bool IsPasswordProtected(string zipFileName);
        bool TestPassword(string zipFileName, string password);

        /// <summary>
        /// Adds a directory of the local filesystem to the zip file.
        /// </summary>
        /// <param name="zipFile">Path to the zipFile</param>
        /// <param name="directoryPath">Path to the directory in filesystem to be compressed</param>
        /// <param name="pathInZipFile">Path inside the compressed file, if null uses the directory in the filesystem</param>
        void AddDirectory(string zipFile, string directoryPath, string pathInZipFile = null);
    }
}
