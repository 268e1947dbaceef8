using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

namespace CyroTix.Toolkit.IO
{
    public class FileSystemMatchHelper
    {
        /// <summary>
        /// Tests if an input matches a specified pattern. Wildcards (*, ?) are supported.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <param name="pattern">The wildcard pattern.</param>
        /// <param name="stringComparsion">The string comparison mode.</param>
        /// <returns>true if input matches the specified pattern; otherwise false.</returns>
        public static bool IsMatch(string input, string pattern, StringComparison stringComparsion = StringComparison.OrdinalIgnoreCase)
        {
            // A null input or pattern never matches. Each pattern char advances the input by one,
            // except the star.
            if (input == null) return false;
            if (pattern == null) return false;

            int inputPos = 0;
            int patternPos = 0;
            while (pattern.Length > patternPos)
            {
                switch (pattern[patternPos])
                {
                    // Consumes exactly one input char and fails once the input is exhausted.
                    case '?':
                        if (inputPos >= input.Length) return false;
                        patternPos++;
                        inputPos++;
                        break;

                    // A run of stars counts as one. patternPos ends on the first non-star after
                    // the run, or on the last pattern char.
                    case '*':
                        while (pattern.Length > patternPos + 1 && pattern[++patternPos] == '*') ;
                        char nextChar = pattern[patternPos];
                        if (nextChar == '*') return true; // the pattern ends after some stars
                        string rest = pattern.Substring(patternPos);
                        for (; inputPos < input.Length; inputPos++)
                            if (IsMatch(input.Substring(inputPos), rest, stringComparsion)) return true;
                        // The loop above tries every remaining input position for the rest of the
                        // pattern, which starts with the next literal or '?'.
                        return false;

                    default:
                        if (inputPos >= input.Length) return false;
                        // Identical chars pass at once. Otherwise the single chars are compared as
                        // strings under the given mode, so 'A' matches 'a' with OrdinalIgnoreCase.
                        if (input[inputPos] != pattern[patternPos] && !input[inputPos].ToString(CultureInfo.InvariantCulture).Equals(pattern[patternPos].ToString(CultureInfo.InvariantCulture), stringComparsion)) return false;
                        patternPos++;
                        inputPos++;
                        break;
                }
            }
            return inputPos == input.Length;
        }

        /// <summary>
        /// Tests if a matches a specified pattern. Wildcards (*, ?) are supported.
        /// </summary>
        /// <param name="path">the full relative path to test</param>
        /// <param name="entryDirectory">the base directory. "\SubFolder/SubFolder2\TxtAssigment.txt" where entryDirectory=SubFolder/ returns the effective path= "SubFolder2\TxtAssigment.txt"</param>
        /// <param name="searchOptions"></param>
        /// <param name="pattern">The wildcard pattern.</param>
        /// <param name="stringComparsion">The string comparison mode.</param>
        /// <returns>true if input matches the specified pattern; otherwise false.</returns>
        public static bool IsMatch(string path, string entryDirectory, string pattern, SearchOption searchOptions = SearchOption.TopDirectoryOnly, StringComparison stringComparsion = StringComparison.OrdinalIgnoreCase)
        {
            // A missing entry directory or path never matches.
            if(string.IsNullOrEmpty(entryDirectory))
                return false;
            if(string.IsNullOrEmpty(path))
                return false;
            if(path.Length == 0)
                return false;    
            
            // The prefix check uses the comparison mode, so case is ignored by default.
            if(path.StartsWith(entryDirectory, stringComparsion))
            {
                int index = entryDirectory.Length;
                // Without a trailing separator, the entry directory must be followed by one, so
                // "C:\d" does not match "C:\dx\f.txt". index then skips that separator.
                if (entryDirectory[entryDirectory.Length - 1] != Path.DirectorySeparatorChar)
                {
                    if (path.Length <= entryDirectory.Length)
                        return false;
                    if (path[entryDirectory.Length] != Path.DirectorySeparatorChar)
                        return false;
                    
                    index++;
                }
                
                if (index >= path.Length)
                    return false;
                int next = path.IndexOf(Path.DirectorySeparatorChar, index + 1);
                // With TopDirectoryOnly, a separator after the first segment rejects the path
                // unless it is the final char. For entry "C:\d\", "C:\d\f.txt" passes and
                // "C:\d\s\f.txt" fails.
                if (searchOptions == SearchOption.TopDirectoryOnly && next != -1 && next != path.Length - 1)
                    return false;
                
                if (next == -1)
                    next = path.Length;
                 
                
                // The first segment below the entry directory, without a trailing separator:
                // "C:\d\f.txt" gives "f.txt" and "C:\d\s\" gives "s".
                string effectivePath = path.Substring(index, next-index);
                
                // An empty segment never matches, even against "*".
                if (effectivePath.Length == 0)
                    return false;
                    
                if (IsMatch(effectivePath, pattern, stringComparsion))
                    return true;
                
            }
            return false;
        }   
    }
}
