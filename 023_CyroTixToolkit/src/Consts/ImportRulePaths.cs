/*
 * Holds the dotted import rule paths. Each parent path has GUI and/or Server variants.
 * GetValidSubPaths maps a parent path to the variants defined for it. IsValidRule checks whether a
 * script path is a numbered entry under a given path.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CyroTix.Toolkit.Consts {

    public static class ImportRulePaths {
        public const string ImportAddPostImportRules = "Import.AddPostImportRules";
        public const string ImportAddPostImportRulesGui = "Import.AddPostImportRules.GUI";
        public const string ImportAddPostImportRulesServer = "Import.AddPostImportRules.Server";
        public const string ImportImportInterfacesCsv = "Import.ImportInterfaces.CSV";
        public const string ImportImportInterfacesCsvGui = "Import.ImportInterfaces.CSV.GUI";
        public const string ImportImportInterfacesCsvServer = "Import.ImportInterfaces.CSV.Server";
        public const string ImportImportOptionsDataImport = "Import.ImportOptions.DataImport";
        public const string ImportImportOptionsDataImportServer = "Import.ImportOptions.DataImport.Server";
        public const string ImportImportOptionsPostImport = "Import.ImportOptions.PostImport";
        public const string ImportImportOptionsPostImportGui = "Import.ImportOptions.PostImport.GUI";
        public const string ImportImportOptionsPostImportServer = "Import.ImportOptions.PostImport.Server";
        public const string ImportImportOptionsPreImport = "Import.ImportOptions.PreImport";
        public const string ImportImportOptionsPreImportGui = "Import.ImportOptions.PreImport.GUI";
        public const string ImportImportOptionsPreImportServer = "Import.ImportOptions.PreImport.Server";

        /// <summary>
        /// Each call returns a new list, so callers may change it freely. A null or unknown parent
        /// path reaches the default branch and yields an empty list, as do the GUI and Server paths
        /// themselves.
        /// </summary>
        public static List<string> GetValidSubPaths(string parentpath) {
            switch(parentpath) {
            case ImportAddPostImportRules:
                return new List<string> { ImportAddPostImportRulesGui, ImportAddPostImportRulesServer };
            case ImportImportInterfacesCsv:
                return new List<string> { ImportImportInterfacesCsvGui, ImportImportInterfacesCsvServer };
            case ImportImportOptionsDataImport:
                // DataImport has only a Server variant.
                return new List<string> { ImportImportOptionsDataImportServer };
            case ImportImportOptionsPostImport:
                return new List<string> { ImportImportOptionsPostImportGui, ImportImportOptionsPostImportServer };
            case ImportImportOptionsPreImport:
                return new List<string> { ImportImportOptionsPreImportGui, ImportImportOptionsPreImportServer };
            default:
                return new List<string>();
            }
        }

        public static bool IsValidRule(string scriptpath, string path) {
            // The built pattern needs leading digits, a dot, then the path with its dots escaped,
            // and allows any trailing text. For example, "12.Import.ImportOptions.PreImport.GUI"
            // matches the path "Import.ImportOptions.PreImport", while
            // "Import.ImportOptions.PreImport" without a number does not. A null path throws at
            // Replace.
            return Regex.IsMatch(scriptpath, $"^[0-9]+\\.{path.Replace(".", "\\.")}.*$");
        }
    }
}
