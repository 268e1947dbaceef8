/*
 * Decodes UTF-8 on top of a byte-reading Buffer: each Read skips stray continuation bytes, then
 * joins a 2-, 3- or 4-byte sequence into one code point.
 */
using System;                                                 

namespace CyroTix.DbLayer.Lib.Parser.MsSql.Generated
{

public class UTF8Buffer: Buffer {
	public UTF8Buffer(Buffer b): base(b) {}
	public override int Read() {
		int ch;
		do {
			ch = base.Read();
			// until we find a utf8 start (0xxxxxxx or 11xxxxxx)
		} while (ch >= 128 && ((ch & 0xC0) != 0xC0) && ch != EOF);
		if (ch >= 128 && ch != EOF) {
			// nonascii char
			if ((ch & 0xF0) == 0xF0) {
				// 4-byte chars
				int c1 = ch & 0x07; ch = base.Read();
				int c2 = ch & 0x3F; ch = base.Read();
				int c3 = ch & 0x3F; ch = base.Read();
				int c4 = ch & 0x3F; ch = (((((c1 << 6) | c2) << 6) | c3) << 6) | c4;
			} else if ((ch & 0xE0) == 0xE0) {
				// 3-byte chars
				int c1 = ch & 0x0F; ch = base.Read();
				int c2 = ch & 0x3F; ch = base.Read();
				// Example: bytes E2 82 AC give c1=2, c2=2 and c3=0x2C, so ((2<<6|2)<<6)|0x2C =
				// 0x20AC.
				int c3 = ch & 0x3F; ch = (((c1 << 6) | c2) << 6) | c3;
			} else if ((ch & 0xC0) == 0xC0) {
				// 2-byte chars
				int c1 = ch & 0x1F; ch = base.Read();
				int c2 = ch & 0x3F; ch = (c1 << 6) | c2;
			}
		}
		return ch;
	}
}

}
