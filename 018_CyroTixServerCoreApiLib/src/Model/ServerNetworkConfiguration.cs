/*
 * A serializable bag of network and authentication switches. Ip6Support, SnmpServer,
 * AuthenticationServicePort, SpnName, WebservicePrefix, the ticket settings, SamlSupport and
 * TransactionForScUpdate have the same names and types as IServerSettings members. However, this
 * class does not implement that interface, and nothing here copies values between the two.
 */
using System;

namespace CyroTix.Server.CoreApi.Lib.Model
{
    [Serializable]
    public class ServerNetworkConfiguration
    {
        public bool Ip6Support { get; set; }

        public bool SiteMinder { get; set; }

        public bool Reconnect { get; set; }

        public bool OldApi { get; set; }

        public bool DeepScanRulesWhenActivatingInstallId { get; set; }

        public bool SnmpServer { get; set; }

        public int ServerPort { get; set; }

        public int AuthenticationServicePort { get; set; }

        public string SpnName { get; set; }

        public string WebservicePrefix { get; set; }

        public bool DebuggingInformation { get; set; }

        public bool DetailedRightMessages { get; set; }

        public bool ShiSapNamespace { get; set; }

        public bool FileCacheEnabled { get; set; }

        public bool TicketAuthenticationWindows { get; set; }

        public bool TicketAuthenticationWeb { get; set; }

        public bool TicketAuthenticationMobile { get; set; }

        public long TicketAuthenticationTime { get; set; }

        public long TicketAuthenticationMaxTime { get; set; }

        public bool SamlSupport { get; set; }

        public bool TransactionForScUpdate { get; set; }
    }
}
