/*
 * Static helpers for DMS documents: content checksums, and translation between stored paths that
 * begin with a configured variable and real directories. They also split byte transfers into
 * chunks of at most 4 MiB (4194304 bytes). The byte-array upload hands each piece, with its part
 * number and part count, to a callback. AppendChunk is the matching receiver that rebuilds the
 * file part by part. The download overloads work the other way: they ask a callback for successive
 * ranges by start offset and maximum size, and write the returned bytes to a stream or an array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.Dms.Lib.Api;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Util;
using CyroTix.Dms.Lib.Documents;
using CyroTix.Multilang.Lib;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Framework.Session;

namespace CyroTix.Dms.Lib.Documents
{
    public class DocumentHelper
    {
        public const String LinkTypeInstanceObject = "I";
        public const String LinkTypeInstanceCatalog = "T";
        /// <summary>
        /// Four hours.
        /// </summary>
        public static readonly TimeSpan MaxTmpFileAge = new TimeSpan(4, 0, 0);

        /// <summary>
        /// Prüfsumme einer Datei, wie <see cref="FileHash(byte[])"/> sie aus ihrem Inhalt berechnet.
        /// </summary>
        public static String FileHash(String fileName)
        {
            // Reads the whole file into memory before hashing.
            return FileHash(File.ReadAllBytes(fileName));
        }

        /// <summary>
        /// Berechnet die Prüfsumme aus einem Bytearray
        /// </summary>
        /// <param name="file">Datei als Bytearray</param>
        public static String FileHash(byte[] file)
        {
            // The digest from Util.MdHash is returned as Base64 text, so equal content gives equal
            // strings.
            return Convert.ToBase64String(CyroTix.Toolkit.Util.Util.MdHash(file));
        }

        public static String ReplaceVariableWithRealPath(String saveFilePath, IEnumerable<System.Tuple<string, string>> pathVariableList)
        {
            if (String.IsNullOrEmpty(saveFilePath))
            {
                return saveFilePath;
            }

            String realFilePath = saveFilePath;

            foreach (var path in pathVariableList)
            {
                if (string.IsNullOrEmpty(path.Item1) || string.IsNullOrEmpty(path.Item2))
                {
                    continue;
                }

                // The prefix test ignores case, and the first matching pair wins, so list order
                // decides between overlapping variables.
                if (saveFilePath.ToLower().StartsWith(path.Item1.ToLower()))
                {
                    // Replace works on the lowercased path and substitutes every occurrence of the
                    // variable, so the whole result is lowercase; e.g. "%V1%\Doc.PDF" with
                    // ("%V1%", "D:\Data") gives "d:\data\doc.pdf".
                    realFilePath = saveFilePath.ToLower().Replace(path.Item1.ToLower(), path.Item2.ToLower());
                    break;
                }
            }
            // Without a match the input comes back unchanged, keeping its case.
            return realFilePath;
        }

        public static String ReplaceRealPathWithVariable(String path, IEnumerable<System.Tuple<string, string>> pathVariableList)
        {
            if (String.IsNullOrEmpty(path))
            {
                return path;
            }

            String variableFilePath = path;

            foreach (var item in pathVariableList)
            {
                if (string.IsNullOrEmpty(item.Item1) || string.IsNullOrEmpty(item.Item2))
                {
                    continue;
                }

                // This mirrors ReplaceVariableWithRealPath: it matches on the directory (Item2),
                // puts the variable (Item1) in its place, and lowercases the result the same way.
                if (path.ToLower().StartsWith(item.Item2.ToLower()))
                {
                    variableFilePath = path.ToLower().Replace(item.Item2.ToLower(), item.Item1.ToLower());
                    break;
                }
            }
            return variableFilePath;
        }

        /// <summary>
        /// Nicht Implementierte Funktionalität
        /// Sollte benutzt werden um Dokumente abschnittsweise zu transportieren
        /// </summary>
        public static void UploadDocumentChunks(String filePath, Func<DmsFileChunkUploadInfo, byte[], bool> chunkUploader)
        {
        }

        public static void UploadDocumentChunks(Byte[] data, Func<DmsFileChunkUploadInfo, byte[], bool> chunkUploader)
        {
            // chunk size up to max of 4 MB
            int chunkSize = Math.Min(data.Length, 4194304);
            Byte[] buffer = new byte[chunkSize];

            if (chunkSize > 0)
            {
                // number of chunks
                int rest = data.Length % chunkSize;
                // Example: 10485760 bytes give chunkSize 4194304, rest 2097152 and chunks 3, sent
                // as 4, 4 and 2 MiB.
                int chunks = (data.Length / chunkSize) + (rest > 0 ? 1 : 0);
                int bytePosi = 0;
                int chunkCounter = 1;

                while (data.Length > bytePosi)
                {
                    int bufferByteToCopy = chunkSize;

                    if (data.Length - bytePosi < chunkSize)
                    {
                        bufferByteToCopy = data.Length - bytePosi;
                        // Only the last, shorter chunk gets its own array sized to the remainder.
                        // Full chunks reuse one buffer, so the callback must use or copy the bytes
                        // before it returns.
                        buffer = new byte[bufferByteToCopy];
                    }

                    Buffer.BlockCopy(data, bytePosi, buffer, 0, bufferByteToCopy);

                    DmsFileChunkUploadInfo dmsFileChunkUploadInfo = new DmsFileChunkUploadInfo
                    {
                        ChunkPart = chunkCounter,
                        ChunkCount = chunks
                    };

                    // The callback's bool result is not checked; every chunk is passed on in
                    // order.
                    chunkUploader(dmsFileChunkUploadInfo, buffer);

                    bytePosi += bufferByteToCopy;
                    chunkCounter++;
                }
            }
            else
            {
                // Empty data still makes one call, part 1 of 1 with an empty buffer, so
                // AppendChunk can create an empty file.
                DmsFileChunkUploadInfo dmsFileChunkUploadInfo = new DmsFileChunkUploadInfo
                {
                    ChunkPart = 1,
                    ChunkCount = 1
                };
                chunkUploader(dmsFileChunkUploadInfo, buffer);
            }
        }

        /// <summary>
        /// Writes one chunk of an upload to filePath: the first part (1) starts the file anew, later parts are appended.
        /// True once the last part (ChunkCount) is written.
        /// </summary>
        public static bool AppendChunk(DmsFileChunkUploadInfo chunkUploadInfo, String filePath, Byte[] data)
        {
            // Part 1 (or lower) creates or truncates the file, and later parts append to its end,
            // so parts must arrive in order.
            using (var file = new FileStream(filePath, chunkUploadInfo.ChunkPart <= 1 ? FileMode.Create : FileMode.Append, FileAccess.Write))
            {
                file.Write(data, 0, data.Length);
            }
            return chunkUploadInfo.ChunkPart >= chunkUploadInfo.ChunkCount;
        }

        public static void DownloadDocumentChunks(DmsFileRequestResponse requestInfo, String filePath, Func<DmsFileChunkDownloadInfo, byte[]> chunkDownloader)
        {
        }

        public static void DownloadDocumentChunks(DmsFileRequestResponse requestInfo, Stream output, Func<DmsFileChunkDownloadInfo, byte[]> chunkDownloader)
        {
            // Length is a long; the cap at 4194304 keeps chunkSize within an int.
            int chunkSize = (int)Math.Min(requestInfo.Length, 4194304L);

            if (chunkSize > 0)
            {
                int readPos = 0;
                long rest = requestInfo.Length % chunkSize;
                long chunks = (requestInfo.Length / chunkSize) + (rest > 0 ? 1 : 0);

                // The request count is fixed up front, and each request starts where the bytes
                // actually returned so far end.
                for (int loops = 0; loops < chunks; loops++)
                {
                    DmsFileChunkDownloadInfo dmsFileChunkDownloadInfo = new DmsFileChunkDownloadInfo
                    {
                        Guid = requestInfo.Guid,
                        ChangeRangeGuid = requestInfo.ChangeRangeGuid,
                        Version = requestInfo.Version,
                        FileExtension = requestInfo.FileExtension,
                        DocumentName = requestInfo.DocumentName,
                        ChunkStart = readPos,
                        MaxChunkSize = chunkSize
                    };

                    var data = chunkDownloader(dmsFileChunkDownloadInfo);

                    output.Write(data, 0, data.Length);

                    readPos += data.Length;
                }
            }

            // The stream is flushed even when Length is 0 and no chunk was requested.
            output.Flush();
        }

        public static byte[] DownloadDocumentChunks(DmsFileRequestResponse requestInfo, Func<DmsFileChunkDownloadInfo, byte[]> chunkDownloader)
        {
            int chunkSize = (int)Math.Min(requestInfo.Length, 4194304L);
            // The array is sized to the announced Length, and each chunk is copied in at its
            // running offset.
            var data = new byte[requestInfo.Length];

            if (chunkSize > 0)
            {
                int readPos = 0;
                // This asks for floor(Length / chunkSize) + 1 ranges. For example, 5 MiB gives 2,
                // while exactly 8 MiB gives 3, the last starting at Length, where only an empty
                // reply fits.
                int loops = (int)Math.Floor((double)(requestInfo.Length / chunkSize)) + 1;

                for (int loops2 = 0; loops2 < loops; loops2++)
                {
                    DmsFileChunkDownloadInfo dmsFileChunkDownloadInfo = new DmsFileChunkDownloadInfo
                    {
                        Guid = requestInfo.Guid,
                        ChangeRangeGuid = requestInfo.ChangeRangeGuid,
                        Version = requestInfo.Version,
                        FileExtension = requestInfo.FileExtension,
                        DocumentName = requestInfo.DocumentName,
                        ChunkStart = readPos,
                        MaxChunkSize = chunkSize
                    };

                    var chunkData = chunkDownloader(dmsFileChunkDownloadInfo);

                    Buffer.BlockCopy(chunkData, 0, data, readPos, chunkData.Length);

                    readPos += chunkData.Length;
                }
            }

            return data;
        }

        /// <param name="dir">Temp directory</param>
        public static void CleanOldTmpFiles(String dir)
        {
        }
    }
}
