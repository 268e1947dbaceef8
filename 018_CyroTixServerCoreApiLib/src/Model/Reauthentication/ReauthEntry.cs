/*
 * Records one reauthentication entry: its Guid, initial salt, user name, creation and last-use
 * times in UTC, device and token source.
 */
using System;
using CyroTix.Framework.Session;

namespace CyroTix.Server.CoreApi.Lib.Model.Reauthentication
{
    [Serializable()]
    public class ReauthEntry
    {
        public Guid Id { get; set; }

        public string InitSalt { get; set; }

        public string Username { get; set; }

        public DateTime CreatedUtc { get; set; }

        public DateTime LastUseUtc { get; set; }

        public string DeviceId { get; set; }

        public TokenSource Source { get; set; }
    }
}
