using System;
using System.Linq;

namespace CyroTix.Dms.Lib
{
    /// <summary>
    /// File handling (e.g. view, print or download a document)
    /// </summary>
    public static class DmsFile
    {
        /// <summary>
        /// Get the absolute path for document
        /// </summary>
        /// <param name="relativePath">relative path to document</param>
        /// <param name="dataPath">absolute data path</param>
        /// <returns>absolute path to document (e.g. w:\C1219\DOCU\Documents\abc.doc)</returns>
        public static String GetAbsolutePath(String relativePath, String dataPath)
        {
            // Without the \DOCU\ marker the input path is returned as given.
            String abs_Path = relativePath;

            // Contains is case-sensitive while IndexOf ignores case, so the marker must appear in
            // upper case here for any rewrite to happen.
            if (relativePath.Contains(@"\DOCU\"))
            {
                int doc_pos = relativePath.IndexOf(@"\DOCU\", StringComparison.OrdinalIgnoreCase);
                // A marker at position 0 leaves the path unchanged, because nothing precedes it to
                // replace.
                if (doc_pos > 0)
                {
                    // Example: "x:\old\DOCU\a.doc" with dataPath "w:\C1219" gives
                    // "w:\C1219\DOCU\a.doc"; dataPath should not end in a backslash.
                    abs_Path = dataPath + relativePath.Substring(doc_pos);
                }
            }

            return abs_Path;
        }

        public static String GetAssociatedProgram(String fileName)
        {
            return null;
        }

        public static bool SetFileReadOnly(String fileAndPath, bool readOnly, out String warning)
        {
            warning = "";
            return false;
        }
    }
}
