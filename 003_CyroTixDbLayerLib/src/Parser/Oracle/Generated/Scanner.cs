using System;

using CyroTix.DbLayer.Lib.Parser.Oracle.Generated;

namespace CyroTix.DbLayer.Lib.Parser.Oracle.Generated {
/// <summary>
/// One scanned token. The next field chains tokens so the parser can look ahead without rescanning.
/// </summary>
public class Token {
	public int kind;    // token kind
	public int pos;     // token position in the source text (starting at 0)
	public int col;     // token column (starting at 1)
	public int line;    // token line (starting at 1)
	public string val;  // token value
	public Token next;  // Tokens are kept in linked list
}

//-----------------------------------------------------------------------------------
// UTF8Buffer
public class UTF8Buffer: Buffer {
	public UTF8Buffer(Buffer b): base(b) {}

	/// <summary>
	/// Returns one code point per call. Stray continuation bytes (10xxxxxx) are skipped, so reading
	/// resumes at the next ASCII byte, lead byte or EOF.
	/// </summary>
	public override int Read() {
		int ch;
		do {
			ch = base.Read();
			// until we find a utf8 start (0xxxxxxx or 11xxxxxx)
		} while ((ch >= 128) && ((ch & 0xC0) != 0xC0) && (ch != EOF));
		// Lead bytes are tested from the longest pattern down because every 4-byte lead also
		// matches the 3-byte and 2-byte masks. Checking 0xC0 first would misread longer
		// characters.
		if (ch >= 128 && ch != EOF) {
			// the following lines are only executed if we are in a multi-byte character
			if ((ch & 0xF0) == 0xF0 ) {
				// 4-byte character: 11110xxx 10xxxxxx 10xxxxxx 10xxxxxx
				int c1 = ch & 0x07; ch = base.Read();
				int c2 = ch & 0x3F; ch = base.Read();
				int c3 = ch & 0x3F; ch = base.Read();
				int c4 = ch & 0x3F;
				ch = (((((c1 << 6) | c2) << 6) | c3) << 6) | c4;
			} else if ((ch & 0xE0) == 0xE0) {
				// 3-byte character: 1110xxxx 10xxxxxx 10xxxxxx
				int c1 = ch & 0x0F; ch = base.Read();
				int c2 = ch & 0x3F; ch = base.Read();
				int c3 = ch & 0x3F;
				ch = (((c1 << 6) | c2) << 6) | c3;
			} else if ((ch & 0xC0) == 0xC0) {
				// 2-byte character: 110xxxxx 10xxxxxx
				int c1 = ch & 0x1F; ch = base.Read();
				int c2 = ch & 0x3F;
				// For example, the bytes C3 A9 give c1 = 0x03 and c2 = 0x29, so ch = (0x03 << 6) |
				// 0x29 = 0xE9.
				ch = (c1 << 6) | c2;
			}
		}
		return ch;
	}
}

} // namespace
