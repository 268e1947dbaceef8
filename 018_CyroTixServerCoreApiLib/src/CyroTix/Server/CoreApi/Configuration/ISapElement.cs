/*
 * Declares one SAP connection entry: identifiers, host and gateway settings, message server and
 * logon group, pool limits and credentials. Entries travel in
 * IInstallationElement.SapConfiguration and through IServerSettings.UpdateSapIds.
 */
using System.Diagnostics.CodeAnalysis;

namespace CyroTix.Server.CoreApi.Configuration {
    #region Using

#endregion

    public interface ISapElement {
        bool IsActive { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string SAPId { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string MandantId { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string ClientConnectionString { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string ServerConnectionString { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string LogonGroup { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string MessageServerHost { get; set; }

        [SuppressMessage( "ReSharper", "UnusedMember.Global" )]
        string MessageServerService { get; set; }

        string SystemId { get; set; }

        /// <summary>
        /// SystemIds is a single string despite its plural name, so any list format is set by the
        /// code that reads it.
        /// </summary>
        string SystemIds { get; set; }

        /// <summary>
        /// These pool values are plain ints with no unit or range stated here.
        /// </summary>
        int MaxPoolWaitTime { get; set; }

        int PeakConnectionsLimit { get; set; }

        int PoolSize { get; set; }

        string AppServerHost { get; set; }

        string GatewayHost { get; set; }

        string SAPGW00 { get; set; }

        string Codepage { get; set; }

        string ServerName { get; set; }

        string SysNr { get; set; }

        string Client { get; set; }

        string User { get; set; }

        string BackwardCompatibilityPassword { get; set; }

        /// <summary>
        /// The three password properties are independent members, and no conversion between them is
        /// declared here.
        /// </summary>
        string UnencryptedPassword { get; set; }

        string EncryptedPassword { get; set; }
    }
}
