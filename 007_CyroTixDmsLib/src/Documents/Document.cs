/*
 * Builds a serializable document descriptor from a state-table record. The constructor reads the
 * record's fields and resolves the stored original path through six configured variable/directory
 * pairs using DocumentHelper.ReplaceVariableWithRealPath. It rebuilds the file name from a base
 * name plus the extension of the original file name, and derives the storage path from the
 * document's Guid under the DMS data directory. Assigning Link can replace FileName with the
 * link's own name, keeping the same extension. The Link setter reads ReaderDocument, so
 * ReaderDocument must be set first.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Common.Interface;
using CyroTix.Framework.Session;
using CyroTix.Multilang.Lib.Session;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CyroTix.Multilang.Lib;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Dms.Lib.Api;

namespace CyroTix.Dms.Lib.Documents
{
    [Serializable]
    public class Document
    {
        #region Members

        /// <summary>
        /// Captures in group ext the characters after the last dot, up to the end; whitespace,
        /// dots, '|' and parentheses stop the match. For example, "plan.v2.docx" gives "docx", and
        /// "README" does not match.
        /// </summary>
        public const String FileExtensionPattern = @"\.(?<ext>[^(\s|.)]+)$";

        private DocumentLink _link;

        #endregion

        public Document(StateTableReader readerDocument, DocumentLink link = null)
        {
            if (readerDocument == null)
            {
                // With a null record the object stays as after the parameterless constructor, with
                // every property at its default.
                return;
            }

            SvoAccess svoAccess = SvoAccessManager.Instance()[0];
            SecurityToken securityToken = SecurityToken.FromThread();

            ReaderDocument = readerDocument;
            DocumentGuid = readerDocument.Key.UniqueId;
            DocumentId = readerDocument.Value<string>(null, DefUtils.Field(readerDocument.Key.DefDbTableNo, 5), null);
            String originalFilePath = readerDocument.Value<string>(null, DefUtils.Field(readerDocument.Key.DefDbTableNo, 9030), null);
            // Six pairs of (variable, directory) are read from configuration in German. The helper
            // skips pairs with an empty part, and the first variable that prefixes the stored path
            // wins.
            List<Tuple<string, string>> varList = new List<Tuple<string, string>>()
            {
                new Tuple<string, string>(
                    svoAccess.StringEntry("Dms.Paths.Variable1", LHLangs.German),
                    svoAccess.StringEntry("Dms.Paths.Directory1", LHLangs.German)),
                new Tuple<string, string>(
                    svoAccess.StringEntry("Dms.Paths.Variable2", LHLangs.German),
                    svoAccess.StringEntry("Dms.Paths.Directory2", LHLangs.German)),
                new Tuple<string, string>(
                    svoAccess.StringEntry("Dms.Paths.Variable3", LHLangs.German),
                    svoAccess.StringEntry("Dms.Paths.Directory3", LHLangs.German)),
                new Tuple<string, string>(
                    svoAccess.StringEntry("Dms.Paths.Variable4", LHLangs.German),
                    svoAccess.StringEntry("Dms.Paths.Directory4", LHLangs.German)),
                new Tuple<string, string>(
                    svoAccess.StringEntry("Dms.Paths.Variable5", LHLangs.German),
                    svoAccess.StringEntry("Dms.Paths.Directory5", LHLangs.German)),
                new Tuple<string, string>(
                    svoAccess.StringEntry("Dms.Paths.Variable6", LHLangs.German),
                    svoAccess.StringEntry("Dms.Paths.Directory6", LHLangs.German))
            };
            // When a variable matched, the whole resulting path is lowercased; otherwise the
            // stored path is kept as is.
            OriginalFilePath = DocumentHelper.ReplaceVariableWithRealPath(originalFilePath, varList);

            String fileNameWithoutExtension = readerDocument.Value<string>(null, DefUtils.Field(readerDocument.Key.DefDbTableNo, 9023), null);
            String originalFileName = readerDocument.Value<string>(null, DefUtils.Field(readerDocument.Key.DefDbTableNo, 9003), null);

            if (string.IsNullOrEmpty(originalFileName))
            {
                // Returning here leaves FileName, Link, OriginalFileName, FilePath and all later
                // fields unset, so the link argument is dropped too.
                return;
            }

            // parse filename if extension exists to rebuild file name without missing extension
            string extension = "";
            Regex regex = new Regex(FileExtensionPattern);
            Match match = regex.Match(originalFileName);
            if (match.Success)
            {
                extension = match.Groups["ext"].Value;
            }
            // With no extension match FileName ends in a bare dot, e.g. "Invoice" + "." + "" gives
            // "Invoice.".
            FileName = fileNameWithoutExtension + "." + extension;

            // Link is set after FileName so that a file name on the link can override it; the
            // setter relies on ReaderDocument, which is already assigned above.
            Link = link;
            OriginalFileName = ReaderDocument.Value<string>(null, DefUtils.Field(ReaderDocument.Key.DefDbTableNo, 9003), null);

            String configurationPath = svoAccess.StringEntry("DMS.Options.DocumentPath", LHLangs.German);
            // The configured path is used unless it is empty or exactly "DMS". In that case the
            // instance data path from IAdminApi is combined with "DMS", e.g. "w:\C1219" becomes
            // "w:\C1219\DMS".
            String dataPath = !String.IsNullOrEmpty(configurationPath) && configurationPath != "DMS"
                ? configurationPath : Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(securityToken.InstallId), "DMS");
            FilePath = Path.Combine(dataPath, DocumentGuid.ToString());
            DisplayedFilePath = "";

            string docType = readerDocument.Value<string>(null, DefUtils.Field(readerDocument.Key.DefDbTableNo, 9021), null);
            if (!string.IsNullOrEmpty(docType))
            {
                // Enum.Parse accepts a member name or a numeric string and throws on anything
                // else; Convert.ToInt32 below likewise throws on non-numeric text.
                DocumentType = (DocumentType)System.Enum.Parse(typeof(DocumentType), docType);
            }

            string order = readerDocument.Value<string>(null, DefUtils.Field(readerDocument.Key.DefDbTableNo, 9027), null);
            if (!string.IsNullOrEmpty(order))
            {
                Order = Convert.ToInt32(order);
            }

            if (FilePath != null)
            {
                // GetAbsolutePath rewrites only paths that contain \DOCU\ after their first
                // character, replacing everything before it with the data path; other paths come
                // back unchanged.
                FilePathAbsolute = DmsFile.GetAbsolutePath(FilePath, CallableFactory.Call<IAdminApi>().GetDataPath(securityToken.InstallId));
            }
        }

        public Document()
        {

        }

        #region Properties

        public String Hash
        {
            get
            {
                return null;
            }
        }

        public bool IsValid { get; set; }

        // For global id and freely choosable id
        public Guid DocumentGuid { get; set; }
        public String DocumentId { get; set; }

        public String FileName { get; set; }

        public String OriginalFileName { get; set; }

        public String FilePath { get; set; }

        public String DisplayedFilePath { get; set; }

        public String FilePathAbsolute { get; set; }

        public String OriginalFilePath { get; set; }

        public DocumentType DocumentType { get; set; }

        public int Order { get; set; }

        public StateTableReader ReaderDocument { get; set; }

        public DocumentLink Link
        {
            get
            {
                return _link;
            }
            set
            {
                _link = value;

                // A null link, or a link whose file name field is null or empty, leaves FileName
                // as it was.
                object linkFileName = _link?.ReaderLink.Value<object>(null, _link.ReaderLink.Key.DefDb().FieldsFId(FKenns.DmsDokumentDateiname), null);
                if (linkFileName == null || string.IsNullOrEmpty(linkFileName.ToString()))
                {
                    return;
                }

                // ReaderDocument must already be set when a link carrying a file name is assigned.
                string originalFileName = ReaderDocument.Value<string>(null, DefUtils.Field(ReaderDocument.Key.DefDbTableNo, 9003), null);
                if (string.IsNullOrEmpty(originalFileName))
                {
                    return;
                }

                string extension = "";
                Regex regex = new Regex(FileExtensionPattern);
                Match match = regex.Match(originalFileName);
                if (match.Success)
                {
                    extension = match.Groups["ext"].Value;
                }

                // The link's name replaces the base name, keeping the extension of the document's
                // original file; e.g. link "Offer" with "draft.pdf" gives "Offer.pdf".
                FileName = linkFileName + "." + extension;
            }
        }

        public bool IsEdit { get; set; }

        #endregion
    }
}
