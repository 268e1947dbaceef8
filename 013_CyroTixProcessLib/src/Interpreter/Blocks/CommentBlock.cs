using CyroTix.MultiLang;
using System;
using System.Linq;
using System.Text;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// This class represents an arbitrary string comment block in a script.
    /// </summary>
    public sealed class CommentBlock : BlockAdapter
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/> class.
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <param name="props">The block properties.</param>
        public CommentBlock(string comment, IBlockProperty[] props) : base(props)
        {
            // Comment holds the raw text including the "// @marker:" tag lines that the methods
            // below parse and edit.
            Comment = comment;
        }

        /// <summary>
        /// Gets the comment of this comment block.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
		public string Comment {get; private set;}

        /// <summary>
        /// Gets the MultiLang string value of the comment block for the given marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <returns>MultiLangString.</returns>
        public MultiLangString GetMultiLangStringValue(string marker)
        {
            // Languages without a value are left unset, so the result holds only languages
            // actually tagged in the comment.
            MultiLangString multiLangString = new MultiLangString();
            foreach(LHLangs lang in LangHelper.AllLanguages)
            {
                string locMarker = LangHelper.GetLocalePropertyName(marker, lang);
                string val = GetCommentValue(locMarker);
                if (!string.IsNullOrEmpty(val))
                {
                    multiLangString[lang] = val;
                }
            }

            return multiLangString;
        }

        /// <summary>
        /// Gets the MultiLang string value of the comment block for the given marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="subMarker">The sub-marker.</param>
        /// <returns>MultiLangString.</returns>
        public MultiLangString GetMultiLangStringValue(string marker, string subMarker)
        {
            MultiLangString multiLangString = new MultiLangString();
            foreach (LHLangs lang in LangHelper.AllLanguages)
            {
                string locMarker = LangHelper.GetLocalePropertyName(marker, lang);
                string val = GetCommentValue(locMarker, subMarker);
                if (!string.IsNullOrEmpty(val))
                {
                    multiLangString[lang] = val;
                }
            }

            return multiLangString;
        }

        /// <summary>
        /// Sets the comment value for the given marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="value">The value.</param>
        public void SetCommentValue(string marker, string value)
        {
            // With no existing tag the new tag is appended on a fresh line at the end of the
            // comment.
            var positions = GetCommentValuePosition(marker);
            if (positions == null)
            {
                Comment += "\r\n";
                Comment += EscapeCommentTagValue(marker, value);
                return;
            }

            // Item3 is where the next tag starts, so everything from there on is kept unchanged.
            string restString = Comment.Substring(positions.Item3);
            string escapedComment = EscapeCommentTagValue(marker, value);
            // The replacement must end with a line break so the following tag still starts at a
            // line start and FindNextMark still sees it.
            if (!escapedComment.EndsWith("\r\n"))
                escapedComment += "\r\n";
            Comment = (Comment.Substring(0, positions.Item1) + escapedComment + restString);
        }

        /// <summary>
        /// Sets the comment value for the given MultiLang string marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="mls">The MultiLang string.</param>
        public void SetCommentValue(string marker, MultiLangString mls)
        {
            foreach (LHLangs lang in LangHelper.AllLanguages)
            {
                // Empty language values are skipped, so an existing tag for that language is kept
                // rather than cleared.
                string val = mls[lang];
                if (string.IsNullOrEmpty(val))
                    continue;
                var locMarker = LangHelper.GetLocalePropertyName(marker, lang);
                this.SetCommentValue(locMarker, val);
            }
        }

        /// <summary>
        /// Sets the comment value for the given marker and sub-marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="subMarker">The sub-marker.</param>
        /// <param name="value">The value.</param>
        public void SetCommentValue(string marker, string subMarker, string value)
        {
            var positions = GetCommentValuePosition(marker, subMarker);
            if (positions == null)
            {
                Comment += "\r\n";
                Comment += EscapeCommentTagValue(marker, subMarker, value);
                return;
            }

            string restString = Comment.Substring(positions.Item3);
            // Both sides are padded with line breaks so the rewritten sub-marker tag sits on its
            // own lines.
            if (!restString.StartsWith("\r\n"))
                restString = "\r\n" + restString;

            string submarkerTagString = Comment.Substring(0, positions.Item1);
            if (!submarkerTagString.EndsWith("\r\n"))
                submarkerTagString += "\r\n";

            Comment = (submarkerTagString + EscapeCommentTagValue(marker, subMarker, value) + restString);
        }

        /// <summary>
        /// Sets the comment value for the given MultiLang string marker and sub-marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="subMarker">The sub-marker.</param>
        /// <param name="mls">The MultiLang string.</param>
        public void SetCommentValue(string marker, string subMarker, MultiLangString mls)
        {
            foreach (LHLangs lang in LangHelper.AllLanguages)
            {
                string val = mls[lang];
                if (string.IsNullOrEmpty(val))
                    continue;
                var locMarker = LangHelper.GetLocalePropertyName(marker, lang);
                this.SetCommentValue(locMarker, subMarker, val);
            }
        }



		/// <summary>
		/// Searches the positions of the marker <see cref="marker"/> in the comment, 
		/// the start position of the marker tag itself, the position after the marker tag
		/// and the last valid end position should the marker tag be required.
		/// </summary>
		/// <param name="marker">The marker.</param>
		/// <returns>System.Tuple&lt;System.Int32, System.Int32, System.Int32&gt; if the comment marker tag exists; otherwise <c>null</c>.</returns>
		public Tuple<int, int, int> GetCommentValuePosition (string marker)
		{
			// Item1 is the tag start, Item2 the position after the marker text, Item3 the start of
			// the next tag or the comment end.
			var markerPos = FindMarker (marker);

			if (markerPos == null)
				return null;

			int markerEnd = FindNextMark (markerPos.Item2);
			// With no following tag the value runs to the end of the comment.
			if (markerEnd == -1)
				markerEnd = Comment.Length;

			return new Tuple<int,int,int>(markerPos.Item1, markerPos.Item2, markerEnd);
		}

		/// <summary>
		/// Searches the position of the marker <see cref="marker"/> and returns the 
		/// comment value. If the marker is not found null will be returned.
		/// </summary>
		/// <param name="marker">The marker.</param>
		/// <returns>System.String if the marker was found; otherwise <c>null</c>.</returns>
		public string GetCommentValue(string marker)
		{
			var markerPos = GetCommentValuePosition(marker);
			if (markerPos == null) return null;

			// Item2 minus Item1 is the tag length, so unescaping starts right after the marker.
			return UnescapeCommentTagValue(markerPos.Item1, markerPos.Item2 - markerPos.Item1, markerPos.Item3);
		}

        /// <summary>
        /// Gets the comment value position for the given marker and sub-marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="subMarker">The sub-marker.</param>
        /// <returns>Tuple&lt;System.Int32, System.Int32, System.Int32&gt;.</returns>
		public Tuple<int, int, int> GetCommentValuePosition(string marker, string subMarker)
		{
		    var subMarkerPos = FindSubMarkerStartAndEnd(marker, subMarker);

		    if (subMarkerPos == null)
			    return null;

		    var markerEnd = FindNextMark (subMarkerPos.Item2);
		    if (markerEnd == -1)
			    markerEnd = Comment.Length;

		    return new Tuple<int,int,int>(subMarkerPos.Item1, subMarkerPos.Item2, markerEnd);
        }

        /// <summary>
        /// Gets the comment value for the given marker and sub-marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="subMarker">The sub-marker.</param>
        /// <returns>System.String.</returns>
        public string GetCommentValue(string marker, string subMarker)
		{
			var markerPos = GetCommentValuePosition (marker, subMarker);
			if (markerPos == null) return null;

			return UnescapeCommentTagValue (markerPos.Item1, markerPos.Item2 - markerPos.Item1, markerPos.Item3);
        }

        /// <inheritdoc />
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            sb.Append(Comment);
        }

        /// <inheritdoc />
        public override string Source
        {
            // Source is always the formatted form.
            get { var sb = new ScriptBuilder(); this.GetFormatedSource(sb, true); return sb.ToString(); }
        }

        #region Helper Functions

        /// <summary>
        /// Finds the marker tag <paramref name="marker"/> at or after the position <paramref name="startPos"/>.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="startPos">The start position.</param>
        /// <param name="fullMarker">If set to <c>true</c> the marker must be followed by a colon.</param>
        /// <returns>The start of the marker tag and the position after the marker if found; otherwise <c>null</c>.</returns>
        public Tuple<int,int> FindMarker(string marker, int startPos = 0, bool fullMarker = true) {
			if(string.IsNullOrEmpty(marker))
				return null;

			// Allow to use "Key" as well as Key 
			if (marker [0] == '\"') 
				marker = marker.Trim(new char[]{'\"'});

			// Starting one marker length back lets the first IndexOf begin exactly at startPos.
			int markerPosition = startPos - marker.Length;
			do{
				markerPosition = Comment.IndexOf (marker, markerPosition + marker.Length, System.StringComparison.Ordinal);
				if (markerPosition == -1)
					return null;
				
				int testPosition = markerPosition - 1;
				// A marker at offset 0 has no preceding "@" and cannot be a tag, so the search
				// moves on.
				if (testPosition < 0)
					continue;

				// Quoted form: "// @\"key\":" needs the colon two characters after the marker
				// because of the closing quote.
				if (Comment [testPosition] == '\"') {

					if (Comment [testPosition - 1] == '@' 
						&& (!fullMarker || Comment[testPosition + marker.Length + 2] == ':') 
						&& (testPosition - 4 >= 0 || Comment.Substring (testPosition - 3, 3) == "// ")) 
					{
						if (testPosition - 5 < 0)
							return new Tuple<int, int> (0, markerPosition + marker.Length);
						else if (Comment [testPosition - 5] == '\r' || Comment [testPosition - 5] == '\n')
							return new Tuple<int, int> (markerPosition - 5, markerPosition + marker.Length + 1);
					}

				} else if (Comment [testPosition] == '@') {
								
					// Unquoted form: "// @key:" needs the colon directly after the marker when
					// fullMarker is set.
					if ((!fullMarker || Comment[testPosition + marker.Length + 1] == ':') 
						&& (testPosition - 3 >= 0 || Comment.Substring (testPosition - 3, 3) == "// ")) 
					{
						if (testPosition - 4 < 0)
							return new Tuple<int, int> (0, markerPosition + marker.Length);
						else if (Comment [testPosition - 4] == '\r' || Comment [testPosition - 4] == '\n')
							return new Tuple<int, int> (markerPosition - 4, markerPosition + marker.Length);
					}
				}
				
			}while(markerPosition >= 0);

			return null;
		}

		/// <summary>
		/// Finds the next marker after the position <see cref="startPos"/>.
		/// </summary>
		/// <param name="startPos">The start position.</param>
		/// <returns> System.Int32 if a new comment tag is found; otherwise -1.</returns>
		public int FindNextMark(int startPos)
		{
			// Backing off by three lets the first IndexOf start exactly at startPos.
			int markerPosition = startPos - 3;
			do{
				markerPosition = Comment.IndexOf ("// @", markerPosition + 3, System.StringComparison.Ordinal);
				if (markerPosition == -1)
					return -1;

				if (markerPosition + 4 >= Comment.Length) {
					continue;
				}
				
				var c = Comment [markerPosition + 4];
				// A tag is "// @" followed by a letter, digit or underscore at a line start; "//
				// @" followed by anything else is ordinary comment text.
				if ((c >= 'a' && c <= 'z') || 
					(c >= 'A' && c <= 'Z') || 
					(c >= '0' && c <= '9') || 
					c == '_' || c == '\"') 
				{
					if (markerPosition - 1 < 0)
						return markerPosition;
					
					if (Comment [markerPosition - 1] == '\r' || Comment [markerPosition - 1] == '\n')
						return markerPosition;
				}
				
			}while(markerPosition >= 0);

			return -1;
		}

        /// <summary>
        /// Finds the sub marker start and end.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="subMarker">The sub marker.</param>
        /// <returns>Tuple&lt;System.Int32, System.Int32&gt;.</returns>
		public Tuple<int, int> FindSubMarkerStartAndEnd(string marker, string subMarker)
		{
			if( string.IsNullOrEmpty(marker) || string.IsNullOrEmpty(subMarker))
				return null;
			
			// Allow to use "Key" as well as Key 
			if (subMarker [0] == '\"') 
				subMarker = subMarker.Trim(new char[]{'\"'});

			// Chosen so the first FindMarker call starts at position 0.
			int lastMarkerPosition = -marker.Length -4;
			do{
				// The colon is not required after the main marker because the sub-marker sits
				// between them, as in "// @key sub:".
				var mainMarkerTuple = this.FindMarker (marker, lastMarkerPosition + marker.Length + 4, false);
				if (mainMarkerTuple == null)
					return null;

				// Position after marker
				lastMarkerPosition = mainMarkerTuple.Item1;

				// Find sub marker tag start
				int subMarkerStart = mainMarkerTuple.Item2;
				char tmpChar;
				do {
					// Spaces and tabs between marker and sub-marker are skipped; subMarkerStart
					// ends one past the first other character.
					tmpChar = Comment [subMarkerStart++];
				} while(tmpChar == ' ' || tmpChar == '\t');

				// It might end with the quote tag
                bool quotetag = false;
                if (Comment[subMarkerStart - 1] == '\"')
                {
                    if (Comment[subMarkerStart + subMarker.Length] != '\"')
                        continue;
                    quotetag = true;
                }

				// Find end of marker
				int subMarkerEnd = subMarkerStart + subMarker.Length;
				if (quotetag) {
					if (subMarkerEnd + 3 > Comment.Length || Comment [subMarkerEnd + 1] != ':' ||
						Comment.Substring (subMarkerStart, subMarker.Length) != subMarker)
						continue;

					subMarkerEnd += 2;
				} else {
					if (subMarkerEnd + 1 > Comment.Length || Comment [subMarkerEnd - 1] != ':' ||
						Comment.Substring (subMarkerStart - 1, subMarker.Length) != subMarker)
						continue;
				}
				
				// The returned end is one past the colon in both forms, matching where the value
				// begins.
				return new Tuple<int, int> (lastMarkerPosition, subMarkerEnd - 1);
			}while(lastMarkerPosition >= 0);

			return null;
		}
        #endregion

        #region Static Helper Functions

        /// <summary>
        /// Escapes the value for the given marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        public static string EscapeCommentTagValue(string marker, string value)
        {
            return EscapeCommentTagValue(marker, "", value);
        }

        /// <summary>
        /// Escapes the value for the given marker and sub-marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="subMarker">The sub-marker.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        public static string EscapeCommentTagValue(string marker, string subMarker, string value)
		{
			StringBuilder sb = new StringBuilder ();

			// Output shape is "// @marker sub: value", for example "// @Title de: Hello".
			string output = "// @" + marker;
			if (!string.IsNullOrEmpty (subMarker)) {
				output += " " + subMarker;
			}

			output += ": ";
			sb.Append (output);

			string insertString = "";

			// Values are split on "\n" and any "\r" trimmed, so both line ending styles give CRLF
			// lines in the output.
			string[] lines = (value ?? "").Split (new string[]{ "\n" }, StringSplitOptions.None);
			for (int i = 0; i < lines.Length; ++i) {
				string line = lines [i].Trim (new char[]{ '\r' });
				sb.Append (insertString);
				sb.Append (line);

				if (i + 1 != lines.Length)
					sb.Append ("\r\n");
				
				if (insertString == "") {
					// Continuation lines are "// " plus spaces so the text lines up under the
					// first value character; for "// @Title: " (11 chars) that is "// " plus eight
					// spaces.
					insertString = "// " + new string (' ', output.Length - 3);
				}
			}
				
			return sb.ToString ();
        }

        /// <summary>
        /// Unescapes the value of the comment block.
        /// </summary>
        /// <param name="markerStart">The marker start.</param>
        /// <param name="markerLen">The marker length.</param>
        /// <param name="markerEnd">The marker end.</param>
        /// <returns>System.String.</returns>
		public string UnescapeCommentTagValue(int markerStart, int markerLen, int markerEnd)
		{
			StringBuilder sb = new StringBuilder ();

			int finalPosition = 0;
			int pos = markerStart + markerLen;
			do{
				// Skips two characters past the previous line break, or past the marker on the
				// first pass.
				finalPosition = pos + 2;
				pos = Comment.IndexOf ("\r\n", finalPosition, System.StringComparison.Ordinal);
				if (pos != -1) {
					// Lines starting past markerEnd belong to the next tag and are not read.
					if (pos > markerEnd)
						break;

					string line = UnescapeLine(Comment.Substring (finalPosition, pos - finalPosition + 2));
					sb.Append (line);
				}
			}while(pos != -1);

			// The last line without a trailing CRLF is taken up to markerEnd.
			if (finalPosition < markerEnd) {
				string line = UnescapeLine (Comment.Substring (finalPosition, markerEnd - finalPosition));
				sb.Append (line);
			}

			string returnVal = sb.ToString ();
			// Only the final line break is removed so inner line breaks of multi-line values stay.
			if (returnVal.EndsWith ("\r\n"))
				return returnVal.Substring (0, returnVal.Length - 2);
			else if (returnVal.EndsWith ("\n"))
				return returnVal.Substring (0, returnVal.Length - 1);
			return returnVal;
		}

        /// <summary>
        /// Unescapes a comment line.
        /// </summary>
        /// <param name="line">The input line.</param>
        /// <returns>System.String.</returns>
        private static string UnescapeLine(string line)
		{
			// Leading whitespace, one "//" prefix and the alignment spaces after it are dropped;
			// trailing text including line breaks is kept.
			line = line.TrimStart ();
			if (line.StartsWith ("//")) {
				line = line.Substring (2, line.Length - 2);
			}
			line = line.TrimStart (' ', '\t');
			return line;
		}
        #endregion
    }
}
