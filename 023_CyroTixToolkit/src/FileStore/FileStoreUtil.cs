/*
 * Reads and writes whole files through any IFileStore, as bytes or as text in a given encoding.
 * The read helpers check Exists first and turn a missing file or any exception into null, while
 * WriteFile lets exceptions reach the caller.
 */
namespace CyroTix.Toolkit.FileStore
{
    using System.IO;
    using System.Text;

    public static class FileStoreUtil
    {
        /// <summary>
        /// Copies the store's read stream into memory in chunks and returns all of its bytes; null
        /// means the file is missing or could not be read.
        /// </summary>
        public static byte[] ReadBinaryFile(IFileStore store, string fileName)
        {
            try
            {
                if (!store.Exists(fileName))
                {
                    return null;
                }

                using (var stream = store.LoadFileStreamForReadAsync(fileName))
                {
                    var buffer = new byte[8096];
                    using (var ms = new MemoryStream())
                    {
                        int bytesRead;
                        do
                        {
                            // Read may return fewer bytes than the buffer holds; the loop ends
                            // only when it returns 0, and that last zero-length write adds
                            // nothing.
                            bytesRead = stream.Read(buffer, 0, buffer.Length);
                            ms.Write(buffer, 0, bytesRead);
                        }
                        while (bytesRead > 0);

                        return ms.ToArray();
                    }
                }
            }
            catch
            {
                // Every exception is swallowed, so callers cannot tell a read error from a missing
                // file.
                return null;
            }
        }

        /// <summary>
        /// Liest den kompletten Inhalt der Datei ein.
        /// </summary>
        /// <returns>Null, wenn die Datei nicht gelesen werden kann.</returns>
        public static string ReadFile(IFileStore store, string fileName, Encoding encoding)
        {
            try
            {
                if (!store.Exists(fileName))
                {
                    return null;
                }

                // This StreamReader constructor still detects a byte order mark and then decodes
                // with the encoding it names instead of the one passed in.
                using (var stream = store.LoadFileStreamForReadAsync(fileName))
                using (var file = new StreamReader(stream, encoding))
                {
                    return file.ReadToEnd();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the read helpers, exceptions are not caught here; the store truncates an existing
        /// file, so shorter content leaves no old trailing bytes.
        /// </summary>
        public static void WriteFile(IFileStore store, string fileName, Encoding encoding, string content)
        {
            using (var stream = store.LoadFileStreamForWriteAsync(fileName))
            using (var file = new StreamWriter(stream, encoding))
            {
                // Disposing the writer flushes the text; since the stream starts at position 0, an
                // encoding with a preamble, such as UTF-8 with a byte order mark, writes it first.
                file.Write(content);
            }
        }
    }
}
