/*
 * Builds a language cache from a UTF-8 text file. ReadLangCache asks GetLangFileName for a file
 * beside the executing assembly, reads it, and hands the text to ParseLang. ParseLang turns lines
 * of the form id#text into an array indexed by id. If reading fails for any reason, a one-line
 * fallback text is parsed instead, so the result then has a single entry at index 0.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.IO;

// ReSharper disable once CheckNamespace
namespace CyroTix.MultiLang
{
    public class FileLangCacheFactory : ILangCacheFactory
    {
        public string[] ReadLangCache(LHLangs lang)
        {
            var file = GetLangFileName(lang);
            string content;
            if (string.IsNullOrEmpty(file))
            {
                content = "0#<Leer>";
            }

            try
            {
                // Any exception here, including one for a null or missing path, is swallowed and
                // replaced by the fallback text.
                content = File.ReadAllText(file, new UTF8Encoding(false));
            }
            catch
            {
                content = "0#Leer";
            }
            
            // Parsing runs outside the try, so an id that int.Parse rejects propagates to the
            // caller.
            return ParseLang(content);
        }

        /// <summary>
        /// Looks for cyrotix.lang.&lt;code&gt;.txt beside the assembly and falls back to the
        /// Default language file; null when neither exists.
        /// </summary>
        public static string GetLangFileName(LHLangs current, string basePath = null)
        {
            // The code comes from LangHelper.ToString, so French gives cyrotix.lang.fr.txt and
            // Default gives the thread token's main language, or de when there is no token.
            string langFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), string.Format("cyrotix.lang.{0}.txt", LangHelper.ToString(current)));
            
            if (File.Exists(langFile))
            {
                return langFile;
            }

            if (current == LHLangs.Default)
            {
                return null;
            }
            
            // Recurses at most once: the Default call either finds its file or returns null at the
            // check above.
            return GetLangFileName(LHLangs.Default);
        }

        /// <summary>
        /// Example: "2#b\n0#a\nx" first yields ["", "", "b"], then the 0 line overwrites index 0
        /// giving ["a", "", "b"], and the x line has no '#', so parsing stops there.
        /// </summary>
        public static string[] ParseLang(string content)
        {
            int idx = 0;
            int newLine;
            int next;

            var result = new List<string>();
            do
            {
                // Lines end in "\n" or "\r\n"; a "\r" before the "\n" is not part of the text.
                int lineEnd = content.IndexOf('\n', idx);
                newLine = lineEnd == -1 ? content.Length : lineEnd;
                next = lineEnd == -1 ? content.Length : lineEnd + 1;
                if (newLine > idx && content[newLine - 1] == '\r')
                {
                    newLine--;
                }
                // The search is not limited to the current line; -1 means no later line can hold
                // an entry either, so parsing ends.
                int hashPos = content.IndexOf('#', idx);
                if (hashPos == -1)
                {
                    return result.ToArray();
                }

                // A '#' at or beyond this line's end belongs to a later line, so this line has no
                // id and is skipped.
                if (newLine <= hashPos)
                {
                    idx = next;
                    continue;
                }

                var id = content.Substring(idx, hashPos - idx);
                // Only the first '#' splits the line; 5#a#b yields the text a#b.
                var text = content.Substring(hashPos + 1, newLine - hashPos - 1);
                idx = next;

                // An id that is not an integer throws FormatException, and a negative id fails at
                // the list indexer.
                var i = int.Parse(id);
                // An id already present overwrites the earlier text, so the last line with a given
                // id wins.
                if (i < result.Count)
                {
                    result[i] = text;
                    continue;
                }
                // Gaps are padded with empty strings so the text lands exactly at index i.
                while (result.Count < i)
                {
                    result.Add("");
                }
                result.Add(text);
            } while (newLine < content.Length);

            return result.ToArray();
        }
    }
}
