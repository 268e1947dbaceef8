using System.Diagnostics.CodeAnalysis;

namespace CyroTix.Server.CoreApi.Configuration {
    #region Using

#endregion

    public interface IInstallationElement {
        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string DataPath { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        int SystemType { get; set; }

        bool IsDevelopment { get; set; }

        bool IsTest { get; set; }

        bool IsProductive { get; set; }

        bool Offline { get; set; }

        string RepositoryPath { get; set; }

        bool UseCommonRepository { get; set; }

        /// <summary>
        /// Holds the same ISapElement type that IServerSettings.AddOrUpdateInstallId and
        /// UpdateSapIds take, so SAP entries look the same whichever way they arrive.
        /// </summary>
        ISapElement[] SapConfiguration { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMemberInSuper.Global" )]
        bool IsUpdateNeeded { get; }

        /// <summary>
        /// This string is the key that IServerSettings.GetInstallId and RemoveInstallId take to
        /// find this entry.
        /// </summary>
        string InstallId { get; set; }

        string ClickOnceArguments { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string ClickOnceName { get; set; }

        string DbServer { get; set; }

        string DbUser { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string DbPasswordPlain { get; set; }

        /// <summary>
        /// DbPassword and DbPasswordPlain are separate members, and nothing in this interface ties
        /// one to the other.
        /// </summary>
        string DbPassword { get; set; }

        string DbAuth { get; set; }

        string DbName { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string DbLanguage { get; set; }

        string DbType { get; set; }

        bool IsActive { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        bool DisableBeat { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        bool DisableTaskProcessing { get; set; }

        string Url { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string OptionalText { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string OptionalLoginInformation { get; set; }

        bool IsServiceMode { get; set; }

        bool DbEncryptConnection { get; set; }

        bool DbNotTrustServerCertificate { get; set; }
    }
}
