/*
 * Holds the editable settings of one installation: its id, data path, database connection and
 * credentials, client launch options, language, currency and package repository. The database
 * credentials depend on DbAuth. Choosing Windows authentication clears the stored user and
 * password, and both getters read null while that mode is selected. The object can also be handed
 * out as an IInstallationElement: the repository path, the common-repository flag and the service
 * mode map onto its own properties, and the other explicit interface members throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyroTix.Framework;
using CyroTix.Framework.Currency;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Configuration;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Server.CoreApi.Lib
{
    [Serializable]
    public sealed class InstallIdConfiguration : IInstallationElement
    {
        #region Felder

        /// <summary>
        /// Backing field for DataPath; the setter stores only the cleaned form.
        /// </summary>
        private string _dataPath;

        private DbAuthentication _dbAuth;

        private string _dbPassword;

        private string _dbUser;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// InstallId is still null here, so OldInstallId also starts null, and SapIds stays unset.
        /// Language defaults to "de", and DefaultLocale is looked up from LangHelper for that
        /// language.
        /// </summary>
        public InstallIdConfiguration()
        {
            OldInstallId = InstallId;
            Language = @"de";
            DefaultLocale = LangHelper.DefaultLocale(Language);
        }

        /// <summary>
        /// The assignment order matters for credentials. DbUser and DbPassword are stored before
        /// DbAuth, so passing DbAuthentication.MsWindows makes the DbAuth setter clear both: ("sa",
        /// "pw", MsWindows) leaves _dbUser and _dbPassword null. SapIds is a new collection copied
        /// from sapIds, and the ObservableCollection constructor rejects a null sapIds.
        /// OldInstallId is copied only after InstallId is assigned, so both start equal.
        /// </summary>
        public InstallIdConfiguration(string installId, IEnumerable<SapConfiguration> sapIds, string dataPath, string dbName, string dbPassword, string dbServer, DbTypes dbType, string dbUser, DbAuthentication dbAuth, string url, string optionalText, string clickOnceName, string clickOnceArguments, bool disableBeat, string language, string defaultLocale, bool isActive, string packageRepositoryPath, bool useCommonPackageRepository, LHCurrencies mainCurrency, string optionalLoginInformation, bool dbEncryptConnection, bool dbNotTrustServerCertificate)
        {
            InstallId = installId;
            SapIds = new ObservableCollection<SapConfiguration>(sapIds);
            DataPath = dataPath;
            DbName = dbName;
            DbPassword = dbPassword;
            DbServer = dbServer;
            DbType = dbType;
            DbUser = dbUser;
            DbAuth = dbAuth;
            DbEncryptConnection = dbEncryptConnection;
            DbNotTrustServerCertificate = dbNotTrustServerCertificate;
            Url = url;
            OptionalText = optionalText;
            OptionalLoginInformation = optionalLoginInformation;
            ClickOnceName = clickOnceName;
            ClickOnceArguments = clickOnceArguments;
            DisableBeat = disableBeat;
            Language = language;
            DefaultLocale = defaultLocale;
            IsActive = isActive;
            OldInstallId = InstallId;
            PackageRepositoryPath = packageRepositoryPath;
            UseCommonPackageRepository = useCommonPackageRepository;
            MainCurrency = mainCurrency;
        }

        #endregion

        #region Eigenschaften

        public ObservableCollection<SapConfiguration> SapIds { get; set; }


        public string PackageRepositoryPath { get; set; }

        public bool UseCommonPackageRepository { get; set; }

        public bool IsActive { get; set; }

        public bool DisableBeat { get; set; }

        public string InstallId { get; set; }

        public string OldInstallId { get; set; }

        public string DataPath
        {
            get { return _dataPath; }
            // A non-null value is passed through CleanPathFromExplorerPasteGarbage before it is
            // stored; the null-conditional call stores null unchanged.
            set { _dataPath = value?.CleanPathFromExplorerPasteGarbage(); }
        }

        public string DbServer { get; set; }

        public string DbName { get; set; }

        public string DbUser
        {
            // This reads null whenever DbAuth is MsWindows, whatever the field holds. The setter
            // stores unconditionally, so a user set while MsWindows is active appears again once
            // DbAuth changes to another mode.
            get { return DbAuth == DbAuthentication.MsWindows ? null : _dbUser; }
            set { _dbUser = value; }
        }


        public string DbPassword
        {
            // Same rule as DbUser: the password is hidden under MsWindows but stored regardless.
            get { return DbAuth == DbAuthentication.MsWindows ? null : _dbPassword; }
            set { _dbPassword = value; }
        }

        public DbAuthentication DbAuth
        {
            get { return _dbAuth; }
            set
            {
                // The new mode is stored first. Only for MsWindows are both credentials then
                // cleared through their setters; any other mode keeps the stored user and
                // password.
                _dbAuth = value;
                if (value != DbAuthentication.MsWindows)
                    return;
                DbUser = null;
                DbPassword = null;
            }
        }

        public DbTypes DbType { get; set; }

        public bool DbEncryptConnection { get; set; }

        public bool DbNotTrustServerCertificate { get; set; }

        public string ConnectionString => @"";

        public bool IsNewInstallId { get; set; }
        public string Url { get; set; }
        public string ClickOnceName { get; set; }

        public string ClickOnceArguments { get; set; }

        public string OptionalText { get; set; }

        public string OptionalLoginInformation { get; set; }

        public string Language { get; set; }

        public LHCurrencies MainCurrency { get; set; }

        public string DefaultLocale { get; set; }

        #endregion

        #region IInstallationElement

        // The installation as the server's settings (IServerSettings) hand it out; members this class holds under
        // another name map onto it, the others are not kept in the settings file.

        string IInstallationElement.RepositoryPath { get => PackageRepositoryPath; set => PackageRepositoryPath = value; }

        bool IInstallationElement.UseCommonRepository { get => UseCommonPackageRepository; set => UseCommonPackageRepository = value; }

        /// <summary>
        /// Inverts IsActive in both directions: setting IsServiceMode to true stores IsActive
        /// false, and an inactive installation reads as being in service mode.
        /// </summary>
        bool IInstallationElement.IsServiceMode { get => !IsActive; set => IsActive = !value; }

        /// <summary>
        /// From here on, reading or writing an interface member throws NotSupportedException. Code
        /// that holds this object as an IInstallationElement must not touch these members.
        /// </summary>
        int IInstallationElement.SystemType { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        bool IInstallationElement.IsDevelopment { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        bool IInstallationElement.IsTest { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        bool IInstallationElement.IsProductive { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        bool IInstallationElement.Offline { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        ISapElement[] IInstallationElement.SapConfiguration { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        bool IInstallationElement.IsUpdateNeeded => throw new NotSupportedException();

        string IInstallationElement.DbPasswordPlain { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        string IInstallationElement.DbAuth { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        string IInstallationElement.DbLanguage { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        string IInstallationElement.DbType { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        bool IInstallationElement.DisableTaskProcessing { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        #endregion


        public override string ToString()
        {
            // For example, an active installation with id "A1", data path "p", server "s" and
            // database "d" gives "Aktiv - A1 - p - s - d"; a null part concatenates as empty text.
            return (IsActive ? @"Aktiv" : @"Inaktiv") + @" - " + InstallId + @" - " + DataPath + @" - " + DbServer + @" - " + DbName;
        }
    }
}
