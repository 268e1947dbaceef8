namespace CyroTix.DbLayer.Lib.Parser.MsSql.Generated
{
	/// <summary>
	/// Mixed bases: line counts from 1, while col and pos count from 0.
	/// </summary>
	public class Token {
		public int kind;    // token kind
		public int pos;     // token position in the source text (starting at 0)
		public int col;     // token column (starting at 0)
		public int line;    // token line (starting at 1)
		public string val;  // token value
		public Token next;  // Tokens are kept in linked list
	} // end Token
}
