/*
 * Collects the messages produced while a package is imported or updated and turns the whole batch
 * into one summary sentence. PackageLogItem carries one message with its severity, an optional
 * package id and an update flag. PackageLogItems takes a finished list and picks LogInfoText in
 * its constructor only. It chooses from eight translated texts based on import or update mode and
 * on the states in the list. LogInfoText is never recomputed, so items added to LogItems later do
 * not change the summary.
 */
using CyroTix.MultiLang;
using CyroTix.Toolkit.Extension;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Package.Helper
{
    /// <summary>
    /// Severity values 0 to 7. The summary choice tests only Error, ScriptInfo and ScriptWaring.
    /// Every other state, including ScriptError, leads to the general warnings text.
    /// </summary>
    public enum PackageLogState
    {
        Error = 0,
        Warning = 1,
        SlightWarning = 2,
        SlightlyWarning = 3,
        ScriptError = 4,
        ScriptWaring = 5,
        ScriptInfo = 6,
        Success = 7,
    }

    /// <summary>
    /// Wird zusammengestellt, wann ein Paket geladen wurde, um den Logfile-Text zu erstellen und in der Loguebersicht anzuzeigen.
    /// </summary>
    public class PackageLogItem
    {
        public PackageLogItem(string message, string packageId, PackageLogState logState)
        {
            // Trim is called directly on message, so a null message throws NullReferenceException
            // here. IsUpdate keeps its default of false.
            Message = message.Trim();
            PackageId = packageId;
            LogState = logState;
        }
        
        public PackageLogItem(Exception exception, bool isUpdate, string packageId, PackageLogState logState)
        {
            IsUpdate = isUpdate;
            PackageId = packageId;
            LogState = logState;
            // If exception is null, Message stays null because nothing is assigned to it.
            // Otherwise the text comes from the InnerExceptionMessage extension.
            if (exception != null)
                Message = exception.InnerExceptionMessage();
        }

        public PackageLogItem(string message, PackageLogState logState)
        {
            // This overload leaves PackageId null and IsUpdate false.
            Message = message.Trim();
            LogState = logState;
        }

        public string Message { get; set; }
        public bool IsUpdate { get; set; }
        public string PackageId { get; set; }
        public PackageLogState LogState { get; set; }

    }

    /// <summary>
    /// die items zusammengefast und am ende hat dieser einen fazit-text
    /// </summary>
    public class PackageLogItems
    {
        public PackageLogItems(List<PackageLogItem> packageLogItems, bool import = true)
        {
            // All eight texts are fetched through LangHelper.T before the mode is checked,
            // although only one of them ends up in LogInfoText.
            var successUpdateMsg = LangHelper.T("780#Das Paketupdate wurde erfolgreich beendet.");
            var successShowSlightError0 =
                LangHelper.T("781#Das Update des Pakets wurde durchgeführt, allerdings gibt es Hinweise zum Verlauf. Prüfen Sie bitte die Meldungen zu diesem Paket unter Fehlermeldungen/Warnungen");
            var successShowSlightScripterror =
                LangHelper.T("5704#Das Paketupdate wurde durchgeführt, allerdings gibt es Meldungen die in Update-Scripten aufgetreten sind. Prüfen Sie bitte die Meldungen unter Script-Fehlermeldungen/Script-Warnungen.");
            var msg3 = LangHelper.T("4799#Das Update des Pakets wurde nicht durchgeführt.") + " " + LangHelper.T("4800#Bitte prüfen Sie die Meldungen zu diesem Paket unter Fehlermeldungen.");
            var successImportMsg = LangHelper.T("2677#Der Import des Pakets wurde erfolgreich abgeschlossen");
            var successShowSlightError1 =
                LangHelper.T("567#Der Paketimport wurde durchgeführt, allerdings gibt es Hinweise zum Verlauf. Prüfen Sie bitte die Meldungen unter Fehlermeldungen/Warnungen.");
            var successShowSlightImportError =
                LangHelper.T("5703#Der Paketimport wurde durchgeführt, allerdings gibt es Meldungen die in Import-Scripten aufgetreten sind. Prüfen Sie bitte die Meldungen unter Script-Fehlermeldungen/Script-Warnungen.");
            var msg4 = LangHelper.T("4684#Der Import des Pakets wurde nicht durchgeführt.") + " " + LangHelper.T("4800#Bitte prüfen Sie die Meldungen zu diesem Paket unter Fehlermeldungen.");
            // The list is stored by reference, not copied. A null list throws
            // NullReferenceException at the Count check below.
            LogItems = packageLogItems;
            if (import)
            {
                // The checks run in this order: an empty list gives the success text; otherwise
                // any Error item wins; otherwise a list made only of ScriptInfo and ScriptWaring
                // items gives the script text; anything else gives the general text. For example,
                // [ScriptWaring, Warning] has no Error, but Warning fails the All check, so the
                // general text is chosen. [ScriptError] also ends up there.
                LogInfoText = LogItems.Count == 0
                     ? successImportMsg
                     : LogItems.Any(l => l.LogState == PackageLogState.Error)
                         ? msg4
                         : LogItems.All(l => l.LogState == PackageLogState.ScriptInfo || l.LogState == PackageLogState.ScriptWaring)
                             ? successShowSlightImportError
                             : successShowSlightError1;
                return;
            }
            // Update mode follows the same order of checks, using the update texts.
            LogInfoText = LogItems.Count == 0
                ? successUpdateMsg
                : LogItems.Any(l => l.LogState == PackageLogState.Error)
                    ? msg3
                    : LogItems.All(l => l.LogState == PackageLogState.ScriptInfo || l.LogState == PackageLogState.ScriptWaring)
                        ? successShowSlightScripterror
                        : successShowSlightError0;
        }

        /// <summary>
        /// Liste mit allen Meldungen die beim Laden eines Pakets gefunden wurden.
        /// </summary>
        public List<PackageLogItem> LogItems { get; set; }
        /// <summary>
        /// Hinweistext auf Grund von aufgetretenen Problemen in der Ladephase des Pakets.
        /// </summary>
        public string LogInfoText { get; set; }
    }
}
