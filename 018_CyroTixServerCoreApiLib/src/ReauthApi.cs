using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib.Model.Reauthentication;
using ZalneVio.Common.Factory;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Server side of <see cref="IReauthApi"/>: remember-me tickets. A ticket belongs to the user, client, device and
    /// source of the session that asked for it; the client keeps the initial hash of the password with the ticket's
    /// initial salt and answers with it and the per-use salt, which changes with every use.
    /// </summary>
    public class ReauthApi : IReauthApi
    {
        private sealed class Ticket
        {
            public ReauthEntry Entry;
            public string InstallId;
            public int MandantId;
            public string Salt;
        }

        private static readonly ThreadSafeDictionary<Guid, Ticket> Tickets = new ThreadSafeDictionary<Guid, Ticket>();

        private static string NewSalt()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return Convert.ToBase64String(bytes);
        }

        public ReauthEntry[] GetReauthEntries(string installId = null)
        {
            throw new NotSupportedException();
        }

        public void RemoveReauthSession(Guid g)
        {
            throw new NotSupportedException();
        }

        public void RemoveAllSessions()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A ticket for the calling session's user, client and installation on the given device.
        /// </summary>
        public ReauthToken CreateReauthenticationTicket(TokenSource source, string deviceId)
        {
            var token = SecurityToken.FromThread();
            var ticket = new Ticket
            {
                Entry = new ReauthEntry
                {
                    Id = Guid.NewGuid(),
                    InitSalt = NewSalt(),
                    Username = token.UserId,
                    CreatedUtc = DateTime.UtcNow,
                    LastUseUtc = DateTime.UtcNow,
                    DeviceId = deviceId,
                    Source = source
                },
                InstallId = token.InstallId,
                MandantId = token.MandantId,
                Salt = NewSalt()
            };
            Tickets[ticket.Entry.Id] = ticket;
            return new ReauthToken(ticket.Entry.Id, ticket.Entry.InitSalt, ticket.Salt);
        }

        /// <summary>
        /// Signs the ticket's user in again when installation, device and source are the ticket's and the hash is the
        /// one of his current password with the ticket's salts; the sign-in then runs as with the password itself
        /// (user, roles, client, licence). Null for an unknown ticket or a wrong hash.
        /// </summary>
        public ReauthResult AuthenticateWithReauthenticationTicket(string installId,
            string deviceId, TokenSource source, Guid ticketId, string hash)
        {
            Ticket ticket;
            if (!Tickets.TryGetValue(ticketId, out ticket) || ticket.InstallId != installId || ticket.Entry.DeviceId != deviceId || ticket.Entry.Source != source)
                return null;

            string passwordHash;
            var sql = new Statement("SELECT PASSWD FROM T_OBJ26 WHERE USERID = @userid", new Dictionary<string, object> { { "userid", ticket.Entry.Username } });
            using (var set = DbConnectionPool.Pool(installId).ExecuteQuery<DataSetRecordSet>(sql, false, false))
            using (var reader = set.CreateDataReader())
            {
                if (!reader.Read())
                    return null;
                passwordHash = reader["PASSWD"]?.ToString();
                // an empty password is kept as the hash of the empty text (as VfmFactory checks it)
                if (string.IsNullOrEmpty(passwordHash))
                    passwordHash = Toolkit.Util.Util.ComputeHash("");
            }
            if (ReauthToken.ComputeHash(passwordHash, ticket.Entry.InitSalt, ticket.Salt) != hash)
                return null;

            // the same salted hash a sign-in with the password sends
            var salt = VfmFactory.GetTempSalt();
            var pwHash = Toolkit.Util.Util.ComputeHash(passwordHash + salt.ToString(CultureInfo.InvariantCulture));
            var result = VfmFactoryPool.Instance.Get(installId).Authenticate(ticket.Entry.Username, pwHash, ticket.MandantId, null, null, null, null, true, source, true);
            var session = RightsApi.CheckLicence(result, installId, ticket.MandantId, source);

            ticket.Salt = NewSalt();
            ticket.Entry.LastUseUtc = DateTime.UtcNow;
            return new ReauthResult(session, ticket.Salt);
        }
    }
}
