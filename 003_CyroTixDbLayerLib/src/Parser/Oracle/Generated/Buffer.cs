using System.IO;

namespace CyroTix.DbLayer.Lib.Parser.Oracle.Generated
{
    /// <summary>
    /// Scanner input buffer (Coco/R style): the whole input stream is read into buf once, Read and
    /// Peek deliver it byte by byte, EOF past the end.
    /// </summary>
    public class Buffer
    {
        /// <summary>
        /// Returned by Read and Peek after the last byte; above every char value.
        /// </summary>
        public const int EOF = char.MaxValue + 1;

        /// <summary>
        /// The complete input.
        /// </summary>
        public byte[] buf;

        int bufPos;

        public Buffer(Stream s, bool isUserStream)
        {
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                buf = ms.ToArray();
            }
            if (!isUserStream)
                s.Close();
        }

        /// <summary>
        /// Continues on the same input at the same position (used by UTF8Buffer).
        /// </summary>
        protected Buffer(Buffer b)
        {
            buf = b.buf;
            bufPos = b.bufPos;
        }

        public virtual int Read()
        {
            return bufPos < buf.Length ? buf[bufPos++] : EOF;
        }

        public int Peek()
        {
            int curPos = Pos;
            int ch = Read();
            Pos = curPos;
            return ch;
        }

        public int Pos
        {
            get { return bufPos; }
            set { bufPos = value < 0 ? 0 : (value > buf.Length ? buf.Length : value); }
        }
    }
}
