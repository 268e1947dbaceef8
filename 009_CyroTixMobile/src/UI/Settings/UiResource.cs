/*
 * Supplies the app's user-facing texts as static read-only properties. The outer class holds page
 * labels for login and document dialogs. The nested DisplayMessage class holds alert titles,
 * button captions and failure messages grouped by screen. Each property is expression-bodied, so
 * LangHelper.T runs on every access and the text follows whatever it returns at that moment rather
 * than being fixed once. Each key string carries a number, a '#' and German text;
 * LoadingTimeoutInfo alone bypasses LangHelper.
 */
using CyroTix.MultiLang;

namespace CyroTix.Mobile.UI.Settings
{
    /// <summary>
    /// Static and stateless: nothing is cached, so each read of a property calls LangHelper.T
    /// again.
    /// </summary>
    public static class UiResource
    {
        // Startup
        public static string LoginPageQrCodeLabelText => LangHelper.T("8973#Zum Anmelden QR Scannen");

        /// <summary>
        /// Startup texts return the LangHelper.T result unchanged, with no casing or splitting
        /// applied.
        /// </summary>
        public static string LoginPageKeepMeSignInLabelText => LangHelper.T("8974#Angemeldet bleiben");

        public static string SendLogsToEmailLabelText => LangHelper.T("9230#Log Dateien, zu Supportzwecken, verschicken");

        public static string ResetLogsLabelText => LangHelper.T("9389#Log zurücksetzen");

        // Documents
        public static string ExistedDocumentsViewTitle => LangHelper.T("4916#Dokument bereits vorhanden");

        /// <summary>
        /// The long key literal is only wrapped across lines in the source; it is still a single
        /// string passed in one call.
        /// </summary>
        public static string ExistedDocumentsViewDescription =>
            LangHelper.T(
                "8331#Ein oder mehrere Dokumente mit gleichem Inhalt sind bereits vorhanden. Um eine Verknüpfung mit einem vorhandenen Dokument zu erstellen, wählen Sie dieses aus. Um ein neues Dokument anzulegen, klicken Sie auf die Schaltfläche Neu.");

        /// <summary>
        /// The checkout, checkin and publish dialogs each get a title, details, a path label and a
        /// comment label, all from separate keys except the comment labels.
        /// </summary>
        public static string CheckoutDocumentTitle => LangHelper.T("4914#Auschecken");

        public static string CheckoutDocumentDetails => LangHelper.T("836#Das Dokument wird zum Bearbeiten in ein lokales Verzeichnis kopiert.");

        public static string CheckoutDocumentPathLabel => LangHelper.T("833#Lokaler Bearbeitungsordner:");

        /// <summary>
        /// CheckoutCommentLabel, CheckinCommentLabel and PublishCommentLabel pass the identical
        /// key, so they always yield the same text. To give one dialog its own wording, edit only
        /// that property's literal.
        /// </summary>
        public static string CheckoutCommentLabel => LangHelper.T("835#Bemerkung");

        public static string CheckinDocumentTitle => LangHelper.T("4913#Einchecken");

        public static string CheckinDocumentDetails => LangHelper.T("837#Das bearbeitete Dokument wird an die Dokumentenverwaltung übergeben.");

        public static string CheckinDocumentPathLabel => LangHelper.T("838#Datei auswählen");

        public static string CheckinCommentLabel => LangHelper.T("835#Bemerkung");

        public static string SourceDeleteCheckboxText => LangHelper.T("839#Quelldatei nach dem Einchecken löschen");

        /// <summary>
        /// Uses the same key as PublishItem, so the dialog title and the item label always read the
        /// same.
        /// </summary>
        public static string PublishDocumentTitle => LangHelper.T("878#Veröffentlichen");

        public static string PublishDocumentDetails => LangHelper.T("844#Das Dokument wird im angegebenen Verzeichnis veröffentlicht.");

        public static string PublishDocumentPathLabel => LangHelper.T("843#Zielordner:");

        public static string PublishCommentLabel => LangHelper.T("835#Bemerkung");

        public static string ChangeVersionDocumentTitle => LangHelper.T("852#Versionsnummeränderung");

        public static string ChangeVersionDocumentDetails => LangHelper.T("832#Hier kann die Versionsnummer des Dokuments geändert werden.");

        public static string ChangeVersionOldValueLabel => LangHelper.T("829#Aktuelle Versionsnummer:");

        public static string ChangeVersionNewValueLabel => LangHelper.T("830#Neue Versionsnummer:");

        public static string ChangeVersionCommentLabel => LangHelper.T("831#Änderungsgrund");

        /// <summary>
        /// A plain sentence with no placeholder, so it needs no string.Format call.
        /// </summary>
        public static string ChangeVersionValidationText => LangHelper.T("7305#Versionsnummer enthält ungültige Zeichen.");

        public static string CategorySelectTitle => LangHelper.T("5583#Verschlagwortung");

        public static string CategorySelectDetails => LangHelper.T("8785#Hier muss die Verschlagwortung des Dokuments vorgenommen werden.");

        public static string CategorySelectPathLabel => LangHelper.T("5584#ausgewählte Datei:");

        public static string CategoryLabel => LangHelper.T("3722#Kategorie");

        public static string OpenItem => LangHelper.T("874#Abrufen");

        public static string ResetItem => LangHelper.T("876#Zurücksetzen");

        public static string PublishItem => LangHelper.T("878#Veröffentlichen");

        public static string SymbolsPageHeader => LangHelper.T("4872#Bild-Auswahl");


        // Display Message

        public static class DisplayMessage
        {
            //Minor
            public static string SomethingWentWrong => LangHelper.T("9311#Ein Fehler ist aufgetreten. Bitte später erneut versuchen.");

            /// <summary>
            /// Split('.')[0] keeps only the text before the first period and drops that period and
            /// everything after it. If the German default comes back unchanged, the result is the
            /// first sentence without its period. If the returned text has no period, Split yields
            /// a one-element array and the whole text is kept, so the index never fails.
            /// </summary>
            public static string ServerIsUnreachable => LangHelper.T("4016#Der Server ist nicht erreichbar.Das Speichern wurde abgebrochen.").Split('.')[0];

            public static string NavigatingBackFailed => LangHelper.T("9312#Vorherige Seite ist unzugänglich.");

            public static string NavigatingHomeFailed => LangHelper.T("9313#Hauptseite ist unzugänglich.");

            /// <summary>
            /// Holds two format placeholders, {0} and {1}; a string.Format call with fewer than two
            /// arguments throws FormatException.
            /// </summary>
            public static string CommonChangeValueFailed => LangHelper.T("9361#Vorgang  {0} fehlgeschlagen. {1}");

            /// <summary>
            /// Has the same two-placeholder shape as CommonChangeValueFailed.
            /// </summary>
            public static string CommonDeleteFailed => LangHelper.T("9362#{0} konnte nicht gelöscht werden. {1}");

            /// <summary>
            /// ToLower applies the current culture's casing rules to whatever LangHelper.T returns.
            /// </summary>
            public static string CommonDelete => LangHelper.T("12#Löschen").ToLower();

            public static string CommonChange => LangHelper.T("9363#Ändern").ToLower();

            /// <summary>
            /// This is the localized long timeout text; LoadingTimeoutInfo below is a separate,
            /// shorter message.
            /// </summary>
            public static string LoadingTimeoutExceeded => LangHelper.T("9381#Der Vorgang dauert länger als erwartet. Sie können entweder warten bis er abgeschlossen wird oder die Anwendung weiter verwenden.");

            /// <summary>
            /// A constant literal that is not passed through LangHelper.T, so it reads the same in
            /// every language.
            /// </summary>
            public static string LoadingTimeoutInfo => "The operation takes longer than expected. Please try later.";

            // Alert
            public static string AlertWarningTitle => LangHelper.T("4802#Warnung");

            /// <summary>
            /// Each alert title and button caption has its own key. None of them is lowercased or
            /// split, unlike CommonDelete and ServerIsUnreachable.
            /// </summary>
            public static string AlertErrorTitle => LangHelper.T("9314#Fehler");

            public static string AlertInfoTitle => LangHelper.T("2#Info");

            public static string AlertYesText => LangHelper.T("636#Ja");

            public static string AlertNoText => LangHelper.T("638#Nein");

            public static string AlertCancelText => LangHelper.T("9315#Abbrechen");

            public static string AlertOkText => LangHelper.T("456#OK");

            //Login
            public static string LoginFailed => LangHelper.T("9316#Anmeldung fehlgeschlagen. Bitte später erneut versuchen.");

            public static string LoginAutoFailed => LangHelper.T("9317#Automatische Anmeldung ist unmöglich.");

            public static string LoginQrCodeFailed => LangHelper.T("9297#QR-Code Login fehlgeschlagen");

            public static string LoginPleaseSelectClientNumber => LangHelper.T("9319#Bitten einen Kunden auswählen.");

            public static string LoginClientNumberEmpty => LangHelper.T("9320#Kundenliste ist nicht abrufbar.");

            public static string LoginSendEmailWithLogArchive => LangHelper.T("9321#Log-Datei kann nicht gesandt werden.");

            public static string LoginNoLogsToSend => LangHelper.T("9414#Keine Logdatei zum Senden.");

            /// <summary>
            /// Phrased as a question, unlike the failure messages around it.
            /// </summary>
            public static string LoginAreYouSureToDeleteLogs => LangHelper.T("9415#Sind Sie sicher, dass Sie die Logdateien löschen möchten?");

            public static string LoginThereIsNoLogFileToReset => LangHelper.T("9979#Es gibt keine Log-Datei zum Zurücksetzen");

            //MainMenu
            public static string MainMenuNavigationToPageFailed => LangHelper.T("9322#Seite {0} ist unzugänglich");

            //Home
            public static string HomeClientNumberGetCurrentFailed => LangHelper.T("9323#Kunden-ID ist nicht abrufbar.");

            /// <summary>
            /// This and the later screen groups are placeholder-free, except for
            /// CardDetailNavigateToObjFailed. MainMenuNavigationToPageFailed just above takes one
            /// argument in {0}.
            /// </summary>
            public static string HomeGoToCardSearchPageFailed => LangHelper.T("9324#Suchseite der Karte ist unzugänglich.");

            //GlobalSearch
            public static string GlobalSearchShowCardDetailFailed => LangHelper.T("9325#Kartendetails können nicht angezeigt werden.");

            //Info
            public static string InfoPageCreateContentFailed => LangHelper.T("9326#Daten sind nicht abrufbar.");

            //CardSearch
            public static string CardSearchQrCodeSearchFailed => LangHelper.T("9327#QR-Suche ist fehlgeschlagen.");

            public static string CardSearchContextMenuNavigationFailed => LangHelper.T("9328#Diese Seite kann nicht geöffnet werden.");

            public static string CardSearchCreateNewCardObjFailed => LangHelper.T("9329#Das neue Objekt kann nicht erstellt werden.");

            public static string CardSearchGoToCardDetailsPageFailed => LangHelper.T("9330#Die Seite der Kartendetails kann nicht geöffnet werden.");

            public static string CardSearchContextMenuOpenFailed => LangHelper.T("9331#Operation kann nicht vervollständigt werden.");

            //CardDetails
            public static string CardDetailNavigateToObjFailed => LangHelper.T("9332#{0} ist unzugänglich.");

            /// <summary>
            /// Apart from CardDetailNavigateToObjFailed above, which takes one argument in {0}, the
            /// card-detail messages have no placeholders.
            /// </summary>
            public static string CardDetailSaveChangesFailed => LangHelper.T("9333#Änderungen können nicht gespeichert werden.");

            public static string CardDetailOpenDocumentsFailed => LangHelper.T("9334#Dokumente können nicht geöffnet werden.");

            public static string CardDetailDeleteCardObjFailed => LangHelper.T("9335#Objekt kann nicht gelöscht werden.");

            public static string CardDetailCreateNewTransObjFailed => LangHelper.T("9336#Eine neue Bewegung kann nicht erstellt werden.");

            public static string CardDetailDeleteTransObjFailed => LangHelper.T("9337#Diese Bewegung kann nicht gelöscht werden.");

            public static string CardDetailCreateNewUTransObjFailed => LangHelper.T("9338#Eine neue Unterbewegung kann nicht erstellt werden.");

            public static string CardDetailDeleteUTransObjFailed => LangHelper.T("9339#Diese Unterbewegung kann nicht gelöscht werden.");

            /// <summary>
            /// Ends with a question about saving now, unlike the other card-detail entries, which
            /// only report a failure.
            /// </summary>
            public static string CardDetailSaveTransBeforeToCreateUTrans => LangHelper.T("9395#Die Bewegung muss gespeichert werden bevor eine Unterbewegung angelegt werden kann. Wollen Sie jetzt speichern?");

            //Documents
            public static string DocumentsUploadFileFailed => LangHelper.T("9340#Die Datei kann nicht hochgeladen werden. Bitte später erneut versuchen.");

            /// <summary>
            /// Most document messages end with the same request to try again later;
            /// DocumentsTakePictureFailed, DocumentsTakeVideoFailed and
            /// DocumentsTakeGalleryFileFailed do not.
            /// </summary>
            public static string DocumentsDownloadFileFailed => LangHelper.T("9341#Die Datei kann nicht heruntergeladen werden. Bitte später erneut versuchen.");

            public static string DocumentsDeleteFileFailed => LangHelper.T("9456#Die Fehler beim Löschen einer Datei. Bitte später erneut versuchen.");

            public static string DocumentsShowFileFailed => LangHelper.T("9342#Die Datei kann nicht geöffnet werden. Bitte später erneut versuchen.");

            public static string DocumentsCheckoutFileFailed => LangHelper.T("9343#Die Datei kann nicht ausgecheckt werden. Bitte später erneut versuchen.");

            public static string DocumentsPublishFileFailed => LangHelper.T("9344#Die Datei kann nicht veröffentlicht werden. Bitte später erneut versuchen.");

            public static string DocumentsTakePictureFailed => LangHelper.T("9345#Das Bild kann nicht aufgenommen werden.");

            public static string DocumentsTakeVideoFailed => LangHelper.T("9346#Das Video kann nicht aufgenommen werden.");

            public static string DocumentsTakeGalleryFileFailed => LangHelper.T("9347#Die Datei kann nicht von der Galerie geladen werden.");

            //Catalog
            public static string CatalogEntrySetValueFailed => LangHelper.T("9348#Der Wert kann nicht ausgewählt werden.");
        }
    }
}
