using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib.Model.Reauthentication;
using ZalneVio.Common.Factory;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Server side of <see cref="IReauthApi"/>: remember-me tickets, kept in the installation's database (T_REAUTH). A
    /// ticket belongs to the user, client, device and source of the session that asked for it; the client keeps the
    /// initial hash of the password with the ticket's initial salt and answers with it and the per-use salt, which
    /// changes with every use.
    /// </summary>
    public class ReauthApi : IReauthApi
    {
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
            var ticket = new ReauthToken(Guid.NewGuid(), NewSalt(), NewSalt());
            var now = DateTime.UtcNow;
            DbConnectionPool.Pool(token.InstallId).ExecuteNonQuery(new Statement(
                "INSERT INTO T_REAUTH (G, USERID, MANDANTID, DEVICEID, SOURCE, INITSALT, SALT, CREATEDUTC, LASTUSEUTC) VALUES (@g, @userid, @mandantid, @deviceid, @source, @initsalt, @salt, @created, @lastuse)",
                new Dictionary<string, object>
                {
                    { "g", ticket.Id }, { "userid", token.UserId }, { "mandantid", token.MandantId }, { "deviceid", deviceId }, { "source", (int)source },
                    { "initsalt", ticket.InitSalt }, { "salt", ticket.Salt }, { "created", now }, { "lastuse", now }
                }), true, false, false, 0, 0);
            return ticket;
        }

        /// <summary>
        /// Signs the ticket's user in again when installation, device and source are the ticket's and the hash is the
        /// one of his current password with the ticket's salts; the sign-in then runs as with the password itself
        /// (user, roles, client, licence). Null for an unknown ticket or a wrong hash.
        /// </summary>
        public ReauthResult AuthenticateWithReauthenticationTicket(string installId,
            string deviceId, TokenSource source, Guid ticketId, string hash)
        {
            string username, initSalt, salt, passwordHash;
            int mandantId;
            var sql = new Statement("SELECT T_REAUTH.USERID, T_REAUTH.MANDANTID, T_REAUTH.INITSALT, T_REAUTH.SALT, T_OBJ26.PASSWD FROM T_REAUTH INNER JOIN T_OBJ26 ON T_OBJ26.USERID = T_REAUTH.USERID WHERE T_REAUTH.G = @g AND T_REAUTH.DEVICEID = @deviceid AND T_REAUTH.SOURCE = @source",
                new Dictionary<string, object> { { "g", ticketId }, { "deviceid", deviceId }, { "source", (int)source } });
            using (var set = DbConnectionPool.Pool(installId).ExecuteQuery<DataSetRecordSet>(sql, false, false))
            using (var reader = set.CreateDataReader())
            {
                if (!reader.Read())
                    return null;
                username = reader["USERID"].ToString();
                mandantId = Convert.ToInt32(reader["MANDANTID"]);
                initSalt = reader["INITSALT"].ToString();
                salt = reader["SALT"].ToString();
                passwordHash = reader["PASSWD"]?.ToString();
            }
            // an empty password is kept as the hash of the empty text (as VfmFactory checks it)
            if (string.IsNullOrEmpty(passwordHash))
                passwordHash = Toolkit.Util.Util.ComputeHash("");
            if (ReauthToken.ComputeHash(passwordHash, initSalt, salt) != hash)
                return null;

            // the same salted hash a sign-in with the password sends
            var tempSalt = VfmFactory.GetTempSalt();
            var pwHash = Toolkit.Util.Util.ComputeHash(passwordHash + tempSalt.ToString(CultureInfo.InvariantCulture));
            var result = VfmFactoryPool.Instance.Get(installId).Authenticate(username, pwHash, mandantId, null, null, null, null, true, source, true);
            var session = RightsApi.CheckLicence(result, installId, mandantId, source);

            var newSalt = NewSalt();
            DbConnectionPool.Pool(installId).ExecuteNonQuery(new Statement("UPDATE T_REAUTH SET SALT = @salt, LASTUSEUTC = @lastuse WHERE G = @g",
                new Dictionary<string, object> { { "g", ticketId }, { "salt", newSalt }, { "lastuse", DateTime.UtcNow } }), true, false, false, 0, 0);
            return new ReauthResult(session, newSalt);
        }
    }
}
