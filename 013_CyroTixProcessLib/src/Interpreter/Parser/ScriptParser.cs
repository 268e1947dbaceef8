using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CyroTix.Process.Lib.Interpreter.Blocks;

namespace CyroTix.Process.Lib.Interpreter.Parser
{
    /// <summary>
    /// Reads script source back into blocks; the inverse of the blocks' <see cref="BlockAdapter.GetFormatedSource"/>.
    /// <list type="bullet">
    /// <item><c>[Func a b]</c> / <c>(Func a b)</c>: function (parentheses: combined), <c>[CallScript "id" a b]</c>: script call</item>
    /// <item><c>[!Script [[@arg #"Type" true]] #"ReturnType" body]</c>: script, followed by unattached blocks</item>
    /// <item><c>[|x "comment", y| -> body]</c>: lambda, <c>[|x = a, y "comment" = b| -> body]</c>: let</item>
    /// <item><c>[^ "alias" "namespace" ... body]</c>: using, <c>{+region "text" inner}</c> / <c>{-region ...}</c>: region</item>
    /// <item><c>&lt;#"T1" #"T2"&gt;( a b )</c>: tuple, <c>#"Type[,Assembly]"</c>: type literal, <c>@name</c> / <c>@"name"</c>: start argument</item>
    /// <item><c>"text"</c>, <c>true</c>, <c>false</c>, <c>null</c>, numbers (<c>1</c> int, <c>1l</c> long, <c>1.5f</c> float, <c>1.5d</c> double, <c>1.5c</c> decimal), <c>$name</c>: variables</item>
    /// <item><c>// text</c> to the line end: comment; comments before a script become its meta block.</item>
    /// </list>
    /// Every block gets a <see cref="SourceInformation"/> with its place in the source.
    /// </summary>
    public sealed class ScriptParser
    {
        /// <summary>
        /// A word ends at whitespace or at any of these characters, so "$a,b" reads "$a". '-' is
        /// not among them, so "$a-b" is one word.
        /// </summary>
        private const string Delimiters = "[](){}<>|,=\"#@";
        private readonly string _src;
        private readonly bool _ignoreComments;
        private int _pos;

        private ScriptParser(string source, bool ignoreComments)
        {
            _src = source ?? throw new ArgumentNullException(nameof(source));
            _ignoreComments = ignoreComments;
        }

        /// <summary>
        /// Parses the script source.
        /// </summary>
        /// <param name="source">The script source.</param>
        /// <param name="ignoreComments">If set to <c>true</c> comments in front of a script are dropped instead of kept as its meta block.</param>
        /// <returns>The root block: a <see cref="ScriptBlock"/> for a script, else the single expression.</returns>
        /// <exception cref="ScriptSyntaxException">The source is not a valid script.</exception>
        public static BlockAdapter ParseScript(string source, bool ignoreComments)
        {
            return new ScriptParser(source, ignoreComments).ParseRoot();
        }

        private BlockAdapter ParseRoot()
        {
            int start = _pos;
            string comments = SkipSpace(true);
            if (_pos >= _src.Length)
            {
                // A source holding only comments parses to a CommentBlock. A source that is empty
                // or only whitespace is an error.
                if (comments != null)
                    return new CommentBlock(comments, Props(start));
                throw Error("the script is empty", '[');
            }
            BlockAdapter root;
            if (Peek("[!Script"))
                root = ParseScriptBlock(comments == null || _ignoreComments ? null : new CommentBlock(comments, Props(start)));
            else
                root = ParseExpression();
            SkipSpace(false);
            // Only whitespace and comments may follow the root. "[A] [B]" as an expression root
            // throws here.
            if (_pos < _src.Length)
                throw Error("unexpected text after the end of the script");
            return root;
        }

        private ScriptBlock ParseScriptBlock(CommentBlock meta)
        {
            int start = _pos;
            _pos += "[!Script".Length;
            SkipSpace(false);
            Expect('[');
            var arguments = new Dictionary<string, ScriptArgumentBlock>();
            SkipSpace(false);
            while (!TryTake(']'))
            {
                var argument = ParseScriptArgument();
                // Argument names are compared case-sensitively, so @a and @A are distinct, but
                // declaring @a twice throws.
                if (arguments.ContainsKey(argument.ArgumentName))
                    throw Error("the script argument " + argument.ArgumentName + " is declared twice");
                arguments.Add(argument.ArgumentName, argument);
                SkipSpace(false);
            }
            SkipSpace(false);
            var returnType = ParseExpression() as TypeLiteralBlock;
            if (returnType == null)
                throw Error("the script needs a return type literal", '#');
            SkipSpace(false);
            var root = ParseExpression();
            SkipSpace(false);
            Expect(']');
            var unattached = new List<BlockAdapter>();
            SkipSpace(false);
            // Every expression after the script's closing bracket, up to the end of the source,
            // becomes an unattached block.
            while (_pos < _src.Length)
            {
                unattached.Add(ParseExpression());
                SkipSpace(false);
            }
            return new ScriptBlock(meta, arguments, returnType, root, unattached.ToArray(), Props(start));
        }

        private ScriptArgumentBlock ParseScriptArgument()
        {
            int start = _pos;
            Expect('[');
            SkipSpace(false);
            Expect('@');
            string name = ReadArgumentName();
            SkipSpace(false);
            var type = ParseExpression() as TypeLiteralBlock;
            if (type == null)
                throw Error("a script argument needs a type literal", '#');
            SkipSpace(false);
            bool optional = false;
            // Without a flag the argument is required. [@a #"Int32"] is required, while [@a
            // #"Int32" true] is optional.
            if (!TryTake(']'))
            {
                // Only the literals true or false are accepted as the flag. A number or string
                // gives a syntax error.
                var flag = ParseExpression() as LiteralBlock;
                if (flag == null || !(flag.Value is bool))
                    throw Error("the optional flag of a script argument must be true or false", ']');
                optional = (bool)flag.Value;
                SkipSpace(false);
                Expect(']');
            }
            return new ScriptArgumentBlock(name, type, optional, Props(start));
        }

        private BlockAdapter ParseExpression()
        {
            SkipSpace(false);
            if (_pos >= _src.Length)
                throw Error("unexpected end of the script", '[', '"', '#', '@');
            int start = _pos;
            char c = _src[_pos];
            switch (c)
            {
                case '"':
                    // C# evaluates arguments left to right, so ReadString consumes the text before
                    // Props records the end position. The same order holds for every block built
                    // with Props(start). Calling Props before consuming would give the block an
                    // empty source span.
                    return new LiteralBlock(ReadString(), Props(start));
                case '#':
                    _pos++;
                    return new TypeLiteralBlock(ReadString(), Props(start));
                case '@':
                    _pos++;
                    return new StartArgumentBlock(ReadArgumentName(), Props(start));
                case '{':
                    return ParseRegion();
                case '<':
                    return ParseTuple();
                case '[':
                    if (Peek("[!Script"))
                        return ParseScriptBlock(null);
                    if (Peek("[|"))
                        return ParseLambdaOrLet();
                    if (Peek("[^"))
                        return ParseUsing();
                    return ParseFunction(']', false);
                case '(':
                    return ParseFunction(')', true);
            }
            // A '-' counts as a number only when a digit follows it directly. "-x" is read as a
            // word and is then rejected because it lacks '$'.
            if (char.IsDigit(c) || (c == '-' && _pos + 1 < _src.Length && char.IsDigit(_src[_pos + 1])))
                return new LiteralBlock(ReadNumber(), Props(start));
            string word = ReadWord();
            if (word.Length == 0)
                throw Error("unexpected character '" + c + "'", '[', '"', '#', '@');
            switch (word)
            {
                case "true": return new LiteralBlock(true, Props(start));
                case "false": return new LiteralBlock(false, Props(start));
                case "null": return new LiteralBlock(null, Props(start));
            }
            if (word[0] != '$')
            {
                // Resetting the position makes the error point at the start of the word, not its
                // end.
                _pos = start;
                throw Error("unknown word '" + word + "' (variable names start with $)", '$');
            }
            return new VariableBlock(word, Props(start));
        }

        private BlockAdapter ParseFunction(char close, bool combined)
        {
            int start = _pos;
            _pos++;
            SkipSpace(false);
            string name = ReadWord();
            if (name.Length == 0)
                throw Error("a function name is missing");
            string scriptId = null;
            if (name == "CallScript")
            {
                SkipSpace(false);
                scriptId = ReadString();
            }
            var arguments = new List<BlockAdapter>();
            SkipSpace(false);
            while (!TryTake(close))
            {
                arguments.Add(ParseExpression());
                SkipSpace(false);
            }
            FunctionBlock block = scriptId != null
                ? new CallScriptBlock(scriptId, arguments.ToArray(), Props(start))
                : new FunctionBlock(name, arguments.ToArray(), Props(start));
            // Combined is true only for the parenthesised form.
            block.Combined = combined;
            return block;
        }

        private BlockAdapter ParseLambdaOrLet()
        {
            int start = _pos;
            _pos += 2;
            var names = new List<string>();
            var comments = new List<string>();
            var values = new List<BlockAdapter>();
            bool? isLet = null;
            SkipSpace(false);
            while (!TryTake('|'))
            {
                if (names.Count > 0)
                {
                    Expect(',');
                    SkipSpace(false);
                }
                string name = ReadWord();
                if (name.Length == 0)
                    throw Error("a variable name is missing", '|');
                SkipSpace(false);
                string comment = _pos < _src.Length && _src[_pos] == '"' ? ReadString() : null;
                SkipSpace(false);
                bool hasValue = TryTake('=');
                // The first variable decides between let and lambda, and mixing the two throws. An
                // empty list "[|| -> x]" leaves isLet null and gives a lambda.
                if (isLet.HasValue && isLet.Value != hasValue)
                    throw Error("all variables need a value in a let block and none in a lambda");
                isLet = hasValue;
                names.Add(name);
                comments.Add(comment);
                values.Add(hasValue ? ParseExpression() : null);
                SkipSpace(false);
            }
            SkipSpace(false);
            Expect('-');
            Expect('>');
            SkipSpace(false);
            // The body is optional: "[|x| -> ]" gives a lambda with a null body.
            BlockAdapter body = TryTake(']') ? null : ParseBody();
            if (isLet == true)
            {
                var variables = new List<Tuple<string, string, BlockAdapter>>();
                for (int i = 0; i < names.Count; i++)
                    variables.Add(new Tuple<string, string, BlockAdapter>(names[i], comments[i], values[i]));
                return new LetBlock(variables, body, Props(start));
            }
            return new LambdaBlock(names, comments, body, Props(start));
        }

        private BlockAdapter ParseBody()
        {
            var body = ParseExpression();
            SkipSpace(false);
            Expect(']');
            return body;
        }

        private BlockAdapter ParseUsing()
        {
            int start = _pos;
            _pos += 2;
            var namespaces = new Dictionary<string, string>();
            BlockAdapter body = null;
            SkipSpace(false);
            while (!TryTake(']'))
            {
                if (body != null)
                    throw Error("a using block has one body", ']');
                var block = ParseExpression();
                // A string literal is always taken as an alias and must be followed by a namespace
                // string. Any other expression is the body, which must come last. A later
                // duplicate alias overwrites the earlier one.
                if (block is LiteralBlock alias && alias.Value is string key)
                {
                    SkipSpace(false);
                    var target = ParseExpression() as LiteralBlock;
                    if (!(target?.Value is string ns))
                        throw Error("a using alias needs a namespace string", '"');
                    namespaces[key] = ns;
                }
                else
                {
                    body = block;
                }
                SkipSpace(false);
            }
            return new UsingBlock(namespaces, body, Props(start));
        }

        private BlockAdapter ParseRegion()
        {
            int start = _pos;
            _pos++;
            bool collapsed;
            if (TryTake('+'))
                collapsed = true;
            else if (TryTake('-'))
                collapsed = false;
            else
                throw Error("a region starts with {+ or {-", '+', '-');
            // No space is skipped here, so "region" must follow the '+' or '-' directly; "{+
            // region" fails.
            if (ReadWord() != "region")
                throw Error("a region needs the word region");
            var comment = ParseExpression() as LiteralBlock;
            if (comment == null)
                throw Error("a region needs its text literal", '"');
            SkipSpace(false);
            BlockAdapter inner = null;
            if (!TryTake('}'))
            {
                inner = ParseExpression();
                SkipSpace(false);
                Expect('}');
            }
            return new RegionBlock(comment, inner, Props(start)) { Collapsed = collapsed };
        }

        private BlockAdapter ParseTuple()
        {
            int start = _pos;
            _pos++;
            var types = new List<Type>();
            SkipSpace(false);
            while (!TryTake('>'))
            {
                var type = ParseExpression() as TypeLiteralBlock;
                if (type == null)
                    throw Error("a tuple lists type literals", '#', '>');
                // Tuple member types are resolved while parsing, so a type that cannot be resolved
                // aborts the parse.
                if (type.Value == null)
                    throw Error("the tuple member type " + type.LightweightValue + " could not be resolved");
                types.Add(type.Value);
                SkipSpace(false);
            }
            SkipSpace(false);
            Expect('(');
            var values = new List<BlockAdapter>();
            SkipSpace(false);
            while (!TryTake(')'))
            {
                values.Add(ParseExpression());
                SkipSpace(false);
            }
            // There must be one value per type: <#"Int32" #"String">( 1 "a" ) is valid, but
            // leaving out the "a" throws.
            if (values.Count != types.Count)
                throw Error("a tuple needs one value per member type");
            return new TupleBlock(types.ToArray(), values.ToArray(), Props(start));
        }

        #region Tokens

        private string SkipSpace(bool collectComments)
        {
            StringBuilder comments = null;
            while (_pos < _src.Length)
            {
                if (char.IsWhiteSpace(_src[_pos]))
                {
                    _pos++;
                }
                else if (Peek("//"))
                {
                    // A comment runs up to and including its '\n', or to the end of the source.
                    // Collected comments keep their "//" and line breaks.
                    int end = _src.IndexOf('\n', _pos);
                    end = end < 0 ? _src.Length : end + 1;
                    if (collectComments)
                        (comments = comments ?? new StringBuilder()).Append(_src, _pos, end - _pos);
                    _pos = end;
                }
                else
                {
                    break;
                }
            }
            return comments?.ToString();
        }

        private string ReadWord()
        {
            int start = _pos;
            while (_pos < _src.Length && !char.IsWhiteSpace(_src[_pos]) && Delimiters.IndexOf(_src[_pos]) < 0)
                _pos++;
            return _src.Substring(start, _pos - start);
        }

        private string ReadArgumentName()
        {
            if (_pos < _src.Length && _src[_pos] == '"')
                return ReadString();
            string name = ReadWord();
            if (!StartArgumentBlock.AsciiRegex.IsMatch(name))
                throw Error("invalid argument name '" + name + "'");
            return name;
        }

        private string ReadString()
        {
            Expect('"');
            var sb = new StringBuilder();
            while (true)
            {
                if (_pos >= _src.Length)
                    throw Error("the string is not closed", '"');
                char c = _src[_pos++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (_pos >= _src.Length)
                    throw Error("the string is not closed", '"');
                char e = _src[_pos++];
                switch (e)
                {
                    case 'r': sb.Append('\r'); break;
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    // Any other escaped character is taken as is: \" gives ", \\ gives \, and \x
                    // gives x.
                    default: sb.Append(e); break;
                }
            }
        }

        private object ReadNumber()
        {
            int start = _pos;
            if (_src[_pos] == '-')
                _pos++;
            // Digits and dots are read greedily, so "1.2.3" fails in double.Parse and reports an
            // invalid number.
            while (_pos < _src.Length && (char.IsDigit(_src[_pos]) || _src[_pos] == '.'))
                _pos++;
            string text = _src.Substring(start, _pos - start);
            char suffix = _pos < _src.Length ? _src[_pos] : '\0';
            try
            {
                switch (suffix)
                {
                    case 'f': _pos++; return float.Parse(text, CultureInfo.InvariantCulture);
                    case 'd': _pos++; return double.Parse(text, CultureInfo.InvariantCulture);
                    case 'l': _pos++; return long.Parse(text, CultureInfo.InvariantCulture);
                    case 'c': _pos++; return decimal.Parse(text, CultureInfo.InvariantCulture);
                }
                // Without a suffix, a dot gives a double and no dot gives an int. So "2147483648"
                // is out of range and needs "2147483648l".
                return text.IndexOf('.') >= 0
                    ? (object)double.Parse(text, CultureInfo.InvariantCulture)
                    : int.Parse(text, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                _pos = start;
                throw Error("invalid number '" + text + "'");
            }
            catch (OverflowException)
            {
                _pos = start;
                throw Error("the number '" + text + "' is out of range");
            }
        }

        private bool Peek(string text)
        {
            // Near the end of the source a shorter remainder compares unequal, so Peek returns
            // false instead of reading past the end.
            return string.CompareOrdinal(_src, _pos, text, 0, text.Length) == 0;
        }

        private bool TryTake(char c)
        {
            if (_pos < _src.Length && _src[_pos] == c)
            {
                _pos++;
                return true;
            }
            // At the end of the source this throws instead of returning false. Every loop on
            // TryTake therefore ends at its closing character or with an error naming it.
            if (_pos >= _src.Length)
                throw Error("unexpected end of the script", c);
            return false;
        }

        private void Expect(char c)
        {
            if (_pos >= _src.Length || _src[_pos] != c)
                throw Error("'" + c + "' expected", c);
            _pos++;
        }

        private IBlockProperty[] Props(int start)
        {
            return new IBlockProperty[] { new SourceInformation(_src, start, _pos) };
        }

        private ScriptSyntaxException Error(string message, params char[] expected)
        {
            int line = 1, column = 1;
            for (int i = 0; i < _pos && i < _src.Length; i++)
            {
                if (_src[i] == '\n')
                {
                    line++;
                    column = 1;
                }
                else
                {
                    column++;
                }
            }
            return new ScriptSyntaxException(_src, _pos, line, column, message, expected);
        }

        #endregion
    }
}
