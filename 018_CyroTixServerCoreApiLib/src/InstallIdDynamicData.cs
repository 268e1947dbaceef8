/*
 * Carries runtime status for one installation as plain settable values: system type, versions and
 * upgrade state, checks that the path, database and info file exist, which background services are
 * active, transaction roles and numbers, and the last backup. Only the three system-type flags are
 * derived here; every other value is set from outside.
 */
using System;
using CyroTix.Toolkit.Server;

namespace CyroTix.Server.CoreApi.Lib
{
    [Serializable]
    public class InstallIdDynamicData
    {
        public int SystemType { get; set; }

        /// <summary>
        /// The three flags are mutually exclusive: SystemType 2 means development, 1 means test and
        /// 0 means productive. Any other value makes all three false.
        /// </summary>
        public bool IsDevelopment => SystemType == 2;

        public bool IsTest => SystemType == 1;

        public bool IsProductive => SystemType == 0;

        public bool NeedsDowngrade { get; set; }

        public bool DataPathExists { get; set; }

        public bool DbExists { get; set; }

        public LhVersion InstallIdVersion { get; set; }

        public Version ServerVersion { get; set; }

        public bool UpgradeNeeded { get; set; }

        public bool ServiceModeActive { get; set; }

        public bool BeatActive { get; set; }

        public bool TaskProcessingActive { get; set; }

        public string DataPath { get; set; }

        public bool IsTransactionListener { get; set; }

        public bool IsTransactionSender { get; set; }

        public bool IsActive { get; set; }

        public bool NeedsSave { get; set; }

        public bool InfoXmlExists { get; set; }

        public bool ContainsInstallId { get; set; }

        public bool ValidDbAuthentication { get; set; }

        public DateTime LastBackupDate { get; set; }

        public double LastBackupDuration { get; set; }

        public int ListenerTransactionNumber { get; set; }

        public int SenderTransactionNumber { get; set; }
        public bool DefDbChanged { get; set; }
        public bool RulesChanged { get; set; }

        public bool DbServerReachable { get; set; }
    }
}
