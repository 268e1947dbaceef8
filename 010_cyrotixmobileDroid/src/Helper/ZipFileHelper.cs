/*
 * Extension methods that write a file into a ZipArchive and unpack an archive or a single entry
 * onto disk. ExtractToDirectory checks each entry's resolved path against the destination and
 * creates the needed directories. It then hands each file entry to ExtractToFile with overwrite
 * off. An existing target file therefore makes that call throw, and extraction stops partway.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace CyroTix.Mobile.Droid.Helper
{
    public static class ZipFileHelper
    {
        public static ZipArchiveEntry CreateEntryFromFile(this ZipArchive destination, string sourceFileName,
            string entryName)
        {
            // The short form always uses CompressionLevel.Fastest.
            return CreateEntryFromFile(destination, sourceFileName, entryName, CompressionLevel.Fastest);
        }

        public static ZipArchiveEntry CreateEntryFromFile(this ZipArchive destination, string sourceFileName,
            string entryName, CompressionLevel compressionLevel)
        {
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            if (sourceFileName == null)
            {
                throw new ArgumentNullException("sourceFileName");
            }
            if (entryName == null)
            {
                throw new ArgumentNullException("entryName");
            }

            // The source is opened before the entry is created, so an unreadable or absent file
            // throws before anything is added to the archive.
            using (FileStream fileStream = File.Open(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ZipArchiveEntry entry = destination.CreateEntry(entryName, compressionLevel);

                // The entry takes the source file's UTC last-write time.
                entry.LastWriteTime = File.GetLastWriteTimeUtc(sourceFileName);

                using (Stream stream = entry.Open())
                {
                    // When the entry stream is not writable, the entry is still returned but holds
                    // no data.
                    if (stream.CanWrite)
                    {
                        fileStream.CopyTo(stream);
                    }
                }

                return entry;
            }
        }

        public static void ExtractToDirectory(this ZipArchive source, string destinationDirectoryName)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destinationDirectoryName == null)
            {
                throw new ArgumentNullException("destinationDirectoryName");
            }

            // Rely on Directory.CreateDirectory for validation of destinationDirectoryName.
            string destinationDirectoryFullPath = Directory.CreateDirectory(destinationDirectoryName).FullName;

            // The trailing separator keeps the prefix check exact. With destination /data/out, an
            // entry resolving to /data/out2/a.txt would otherwise pass as starting with /data/out.
            if (!destinationDirectoryFullPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                destinationDirectoryFullPath += Path.DirectorySeparatorChar;
            }

            foreach (ZipArchiveEntry entry in source.Entries)
            {
                // GetFullPath resolves .. segments, so an entry named ../x.txt resolves outside
                // the destination and is rejected below.
                string fileDestinationPath = Path.GetFullPath(Path.Combine(destinationDirectoryFullPath, entry.FullName));

                if (!fileDestinationPath.StartsWith(destinationDirectoryFullPath, StringComparison.Ordinal))
                {
                    throw new IOException("Extracting Zip entry would have resulted in a file outside the specified destination directory.");
                }

                // Entry names ending in a separator are directories. GetFileName returns empty for
                // them, so only the directory is created.
                bool isFile = Path.GetFileName(fileDestinationPath).Length != 0;

                    Directory.CreateDirectory(isFile
                        ? Path.GetDirectoryName(fileDestinationPath)
                        : fileDestinationPath);

                if (isFile)
                    ExtractToFile(entry, fileDestinationPath, false);
            }
        }

        public static void ExtractToFile(this ZipArchiveEntry source, string destinationFileName)
        {
            ExtractToFile(source, destinationFileName, false);
        }

        public static void ExtractToFile(this ZipArchiveEntry source, string destinationFileName, bool overwrite)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destinationFileName == null)
            {
                throw new ArgumentNullException("destinationFileName");
            }

            // CreateNew makes the open throw IOException when the file exists, while Create
            // truncates and replaces it.
            FileMode fMode = (overwrite ? FileMode.Create : FileMode.CreateNew);

            using (FileStream fs = File.Open(destinationFileName, fMode, FileAccess.Write))
            using (Stream es = source.Open())
            {
                es.CopyTo(fs);
            }

            // The time is set after both streams are disposed. The entry's DateTimeOffset clock
            // time is applied without its offset.
            File.SetLastWriteTime(destinationFileName, source.LastWriteTime.DateTime);
        }
    }
}
