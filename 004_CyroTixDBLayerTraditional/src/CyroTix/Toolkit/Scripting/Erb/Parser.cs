/*
 * Compiles an ERB-style template into script lines: literal text becomes stream.Write calls with
 * an escaped string literal, <% code %> is copied as a line of its own, and <%= expr %> becomes
 * stream.Write(expr). Parse scans the template once, buffering literal text that AppendHTMLContent
 * flushes at each block start and once at the end. Quotes and backslashes are tracked only inside
 * blocks, so a %> inside a script string does not close the block.
 */
using System.Text;

namespace CyroTix.Toolkit.Scripting.Erb
{
    public class Parser
    {
        public const string HtmlOutputStart = "stream.Write(";

        public const string HtmlOutputEnd = ")\r\n";

        /// <summary>
        /// Example: a&lt;%= x %&gt;b yields stream.Write("a"), stream.Write( x ) and
        /// stream.Write("b"), each followed by \r\n; null or empty content yields "".
        /// </summary>
        public static string Parse(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return "";
            }

            var sb = new StringBuilder();
            var htmlBuilder = new StringBuilder();
            
            var i = 0;
            var inRubyBlock = false;
            var htmlOutput = false;
            var inString = false;
            var rubyBlockStart = 0;

            // The loop reads content[i + 1] and content[i + 2] only after checking they lie
            // within the template, so a template ending in "<" or "<%" is handled normally.
            do
            {
                var current = content[i];

                switch (content[i])
                {
                    case '<':
                        if (!inString && !inRubyBlock && i + 1 < content.Length && content[i + 1] == '%')
                        {
                            AppendHTMLContent(sb, htmlBuilder.ToString());
                            inRubyBlock = true;
                            if (i + 2 < content.Length && content[i + 2] == '=')
                            {
                                htmlOutput = true;
                                // Code starts after <%=, but i moves only two ahead and continue
                                // skips the increment, so the = is read next as an ordinary
                                // character and is dropped along with the buffer at %>.
                                rubyBlockStart = i + 3;
                                i += 2;
                            }
                            else
                            {
                                htmlOutput = false;
                                rubyBlockStart = i + 2;
                                i += 2;
                            }

                            continue;
                        }

                        break;
                    case '%':
                        if (!inString && inRubyBlock && i + 1 < content.Length && content[i + 1] == '>')
                        {
                            inRubyBlock = false;
                            
                            if (htmlOutput)
                            {
                                sb.Append(HtmlOutputStart);
                            }

                            sb.Append(content.Substring(rubyBlockStart, i - rubyBlockStart));
                            sb.Append(htmlOutput ? HtmlOutputEnd : "\r\n");

                            htmlBuilder.Clear();
                            i += 2;
                            continue;
                        }

                        break;
                    case '\\':
                        if (inRubyBlock && inString)
                        {
                            // Skips the backslash and the character after it, so an escaped quote
                            // inside a script string does not end the string.
                            i += 2;
                            continue;
                        }

                        break;
                    case '\"':
                        if (inRubyBlock)
                        {
                            inString = !inString;
                        }

                        break;
                }

                htmlBuilder.Append(current);
                i++;
            } while (i < content.Length);

            AppendHTMLContent(sb, htmlBuilder.ToString());

            // On an unclosed string or block, all generated output is discarded and replaced by a
            // single write of an error message; the string check runs first.
            if (inString)
            {
                return "stream.Write(\"quoting error, an \\\" is missing\")\r\n";
            }

            if (inRubyBlock)
            {
                return "stream.Write(\"quoting error, an %> is missing\")\r\n";
            }

            return sb.ToString();
        }

        private static void AppendHTMLContent(StringBuilder targetBuilder, string htmlContent)
        {
            targetBuilder.Append(HtmlOutputStart);
            targetBuilder.Append("\"");
            // Backslashes are doubled first so that the escapes added by the later replacements
            // are not doubled again; CR and LF become \r and \n escapes, which keeps the literal
            // on one line.
            targetBuilder.Append(htmlContent.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r"));
            targetBuilder.Append("\"");
            targetBuilder.Append(HtmlOutputEnd);
        }
    }
}
