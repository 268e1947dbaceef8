/*
 * Holds one configuration entry: an identifier, client and server connection strings, an optional
 * numeric id and an active flag. Every public setter except OldSapId's raises PropertyChanged with
 * the property name, so bound views can refresh. OldSapId keeps an earlier identifier, taken
 * lazily from SapId when first read while unset. ToString builds display text in which
 * RemovePasswords strips password settings from both connection strings. The class is
 * serializable, while its event subscribers are kept out of serialization.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace CyroTix.Server.CoreApi.Lib
{
    [Serializable]
    public class SapConfiguration : INotifyPropertyChanged
    {
        /// <summary>
        /// Marking the backing field NonSerialized keeps subscribed handlers out of the serialized
        /// graph, so listeners need not be serializable.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private string _sapId;
        private bool _isNewSapId;
        private string _oldSapId;

        private string _clientConnectionString;
        private string _serverConnectionStrnig;

        private int? _mandantId;
        private bool _isActive;


        public SapConfiguration()
        {
            // At this point _sapId is still null, so this stores null and leaves OldSapId to
            // capture SapId on its first read.
            OldSapId = SapId;
        }

        public bool IsNewSapId
        {
            get
            {
                return _isNewSapId;
            }

            set
            {
                this._isNewSapId = value;
                this.NotifyPropertyChanged("IsNewSapId");
            }
        }

        public string OldSapId
        {
            get
            {
                // Fills the field on first read while it is unset, so the SapId value seen then
                // sticks even if SapId changes later.
                return _oldSapId ?? (_oldSapId = _sapId);
            }

            set
            {
                _oldSapId = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return this._isActive;
            }

            set
            {
                this._isActive = value;
                this.NotifyPropertyChanged("IsActive");
            }
        }

        public string ClientConnectionString
        {
            get
            {
                return _clientConnectionString;
            }

            set
            {
                this._clientConnectionString = value;
                this.NotifyPropertyChanged("ClientConnectionString");
            }
        }

        public string ServerConnectionString
        {
            get
            {
                return _serverConnectionStrnig;
            }

            set
            {
                this._serverConnectionStrnig = value;
                this.NotifyPropertyChanged("ServerConnectionString");
            }
        }

        public int? MandantId
        {
            get
            {
                return this._mandantId;
            }

            set
            {
                this._mandantId = value;
                this.NotifyPropertyChanged("MandantId");
            }
        }

        public string SapId
        {
            get
            {
                return _sapId;
            }

            set
            {
                this._sapId = value;
                this.NotifyPropertyChanged("SapId");
            }
        }

        public override string ToString()
        {
            return SapId + " Client: " + RemovePasswords(ClientConnectionString) + " / Server: " + RemovePasswords(ServerConnectionString);

        }

        /// <summary>
        /// Case-sensitive; removes each PASSWD entry with its trailing semicolon, e.g.
        /// "USER=a;PASSWD=x;HOST=h" becomes "USER=a;HOST=h".
        /// </summary>
        static readonly Regex PasswordRemover = new Regex("PASSWD=[^;]*;?", RegexOptions.Compiled);
        public static string RemovePasswords(string connectionString)
        {
            try
            {
                return PasswordRemover.Replace(connectionString, "");
            }
            catch
            {
                // Regex.Replace throws on null input, so a null connection string comes back as
                // null.
                return connectionString;
            }

        }

        private void NotifyPropertyChanged(String propName)
        {
            // With no subscribers the event is null, so raising is skipped.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
