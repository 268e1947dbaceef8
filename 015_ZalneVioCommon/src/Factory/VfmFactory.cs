/*
 * Loads users, roles and their rights from the database, authenticates logins and issues security
 * tokens. Each query runs on the `_context` pool unless an api session carries a
 * SqlExecutionHandle, in which case it runs through that handle. A login flows from Authenticate
 * or AuthenticateScheduleUser into InnerAuthenticate, which calls UserTableLookUp to check the
 * user row, password, roles, def world and password age, then checks the mandator and creates the
 * token. Salted logins need a prior GetTempSalt call; the static salt list is shared by all
 * instances, guarded by a lock and consumed on a match. Role builders must add global rights
 * before table and field rights, because the latter look for Administrator in them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ZalroNor.Context;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Restricts.Manager;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Restricts.Target.Impl;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Server.VfmApi.Lib.Client;
using ZalneVio.Common.Formula;
using ZalneVio.Common.RightContext;
using ZalneVio.Common.Security;
using ZalneVio.Common.Util;
using CyroTix.Toolkit;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;

namespace ZalneVio.Common.Factory
{
    public partial class VfmFactory : IFactory
    {
		#region Fields

        /// <summary>
        /// Pool used for queries when no session handle is given; its InstallId also keys log
        /// lines, tokens, pooled users and roles.
        /// </summary>
        private readonly DbConnectionPool _context;
		/// <summary>
		/// Shared by all instances, holding each salt with its local creation time. Every access
		/// locks the list itself. Expired entries are pruned only inside GetTempSalt, so ValidSalt
		/// and IsValid can still see an expired salt until the next GetTempSalt call.
		/// </summary>
		private static readonly List<Tuple<DateTime, int>> TempSaltList = new List<Tuple<DateTime, int>>();

		/// <summary>
		/// defines the time the temporally generated salt stays valid
		/// </summary>
		public static readonly TimeSpan MaxSaltAliveTime = new TimeSpan(0, 0, 5);

        #endregion

        #region Constructor

        internal VfmFactory(DbConnectionPool context)
        {
            _context = context;
        }

        #endregion

        #region factories

        /// <summary>
        /// Loads a role with its rights
        /// </summary>
        /// <param name="roleName"></param>
        /// <param name="apiSession"> </param>
        /// <returns></returns>
        public Role BuildUpRole(string roleName, IApiSession apiSession)
        {
            // The same parameter set serves both query branches.
            var dict = new Dictionary<string, object> { { "role", roleName } };

            // The NAME = ROLETREE condition only matches a role that is the root of its own tree,
            // so a sub-role name yields no row and the method returns null. With a session handle
            // the query runs through that handle; otherwise it runs on the pool.
            using (var set = apiSession?.SqlExecutionHandle == null ?
                _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT * FROM T_Role WHERE [NAME] = @role AND [NAME] = ROLETREE", dict), false, false) :
                apiSession.SqlExecutionHandle.ExecuteQuery(new Statement("SELECT * FROM T_Role WHERE [NAME] = @role AND [NAME] = ROLETREE", dict), 0, 0))
            {
                using (var reader = set.CreateDataReader())
                {
                    Role ro = null;
                    // If several rows match, each replaces the previous one, so the last row read
                    // is the one returned.
                    while (reader.Read())
                    {
                        ro = new Role();
                        ro.FillFromDataTableReader(reader);
                    }
                    // No matching row: null is returned and no rights are loaded.
                    if (ro == null)
                        return null;
                    // Global rights must come first, because BuildUpTableRight and
                    // BuildUpFieldRight look for a GlobalRight in role.Rights to detect
                    // Administrator.
                    BuildUpGlobalRight(ro, apiSession);
                    BuildUpTableRight(ro, apiSession);
                    BuildUpFieldRight(ro, apiSession);

                    return ro;
                }
            }
        }

		/// <summary>
		/// generates and stores a temporally valid salt
		/// </summary>
		/// <returns></returns>
		public static int GetTempSalt()
		{
			// Four bytes from the cryptographic generator become one Int32.
			var bytes = new byte[4];
			using (var rng = RandomNumberGenerator.Create())
				rng.GetBytes(bytes);
			// Masking with int.MaxValue clears the sign bit, and the modulo limits the salt to
			// 0..999,999,999. Example: bytes that read as -5 give 2147483643 after the mask and
			// 147483643 after the modulo.
			var salt = (BitConverter.ToInt32(bytes, 0) & int.MaxValue) % 1000000000;
			lock (TempSaltList)
			{
				// The new entry is added before pruning and its age is about zero, so it survives
				// the loop.
				TempSaltList.Add(new Tuple<DateTime, int>(DateTime.Now, salt));
				// The index only advances when an item is kept, because RemoveAt shifts the
				// following items down.
				for (var i = 0; i < TempSaltList.Count;)
				{
					var item = TempSaltList[i];
					if (DateTime.Now.Subtract(item.Item1) > MaxSaltAliveTime)
						TempSaltList.RemoveAt(i);
					else
						i++;
				}
			}
			// The client hashes with this value; IsValid accepts it at most once and only while it
			// is still in the list.
			return salt;
		}

		/// <summary>
		/// this method checks a given salt value and returns true if the salt is available
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public static bool ValidSalt(int i)
		{
			// Checks presence only. It neither consumes the salt nor checks its age, so an expired
			// but unpruned salt still counts.
			lock (TempSaltList)
				return TempSaltList.Any(x => x.Item2 == i);
		}

		/// <summary>
		/// this method checks the client hash against the stored salts and consumes the matching salt
		/// </summary>
		/// <param name="dbPwHash"></param>
		/// <param name="clientPwHash"></param>
		/// <returns></returns>
		public static bool IsValid(string dbPwHash, string clientPwHash)
		{
			lock (TempSaltList)
			{
				// A null or empty stored hash is replaced by the hash of the empty string, the
				// same substitution the unsalted branch of UserTableLookUp makes.
				if (string.IsNullOrEmpty(dbPwHash))
					dbPwHash = CyroTix.Toolkit.Util.Util.ComputeHash("");

				// The expected client value is ComputeHash(stored hash + salt in invariant
				// digits), e.g. stored hash + "147483643". Because the client value does not say
				// which salt was used, every stored salt is tried, including salts handed out for
				// other logins.
				for (var i = 0; i < TempSaltList.Count; i++)
					if (CyroTix.Toolkit.Util.Util.ComputeHash(dbPwHash + TempSaltList[i].Item2.ToString(CultureInfo.InvariantCulture)) == clientPwHash)
					{ // found it
						// Removing the matching salt means the same salted hash is accepted only
						// once.
						TempSaltList.RemoveAt(i);
						return true;
					}
			}
			// Reached when no salt matches, which includes an empty list.
			return false;
		}

        /// <param name="env">used for mocking</param>
        public Tuple<AuthenticationResult, SecurityToken> AuthenticateScheduleUser(string username, int mandantId, string[] personalTerms, string[] pfgTerms, IAppContext env)
        {
            // Passes no password, useAuthentication false and useSalt false, so password, role
            // count, mandator right and password age are not checked. With interfaceTerms null
            // there is no interface ACCTYPE filter and no webservice-only rejection. A null env
            // makes every query use the pool.
            var result = InnerAuthenticate(username, null, mandantId, personalTerms, pfgTerms, null, env, false, false, TokenSource.System);
            // A failure is only logged; the result goes back unchanged, and CreateToken treats a
            // null token as no token.
            if (result == null || result.Item1 != AuthenticationResult.Succeeded)
                LogWrapper.Write("unable to authenticate scheduler " + username + " - " + mandantId + ": " + (result?.Item1.ToString() ?? "result is empty"));
            return result;
        }

		/// <param name="env">used for mocking</param>
		public Tuple<AuthenticationResult, SecurityToken> Authenticate(string username, string password, int mandantId, string[] personalTerms, string[] pfgTerms, string[] interfaceTerms, IAppContext env, bool useSalt, TokenSource source, bool useUserId = false, bool ignorePassword = false, bool pwChanging = false)
		{
			// ignorePassword is inverted into useAuthentication. When it is true, the password,
			// role count, mandator right and password age checks are skipped.
			return InnerAuthenticate(username, password, mandantId, personalTerms, pfgTerms, interfaceTerms, env, useSalt, !ignorePassword, source, useUserId, pwChanging);
		}

		/// <summary>
		/// Looks the user up (password, state, roles, def world, password age), then checks the requested mandator
		/// (it must exist and be active) and creates the session token. A login with credentials also needs a role and
		/// a role mapped to that mandator; the trusted server paths without credentials (scheduler, ignorePassword) do not.
		/// </summary>
		/// <param name="env">used for mocking; its mapped api session runs the queries inside that transaction</param>
		private Tuple<AuthenticationResult, SecurityToken> InnerAuthenticate(string username, string password, int mandantId, string[] personalTerms, string[] pfgTerms,
			string[] interfaceTerms, IAppContext env, bool useSalt, bool useAuthentication, TokenSource source, bool useUserId = false, bool pwChanging = false)
		{
			// A null env gives a null apiSession, so GetUserClients and UserTableLookUp then use
			// the pool.
			var apiSession = env?.Find<IApiSession>(RuleArgNames.Session);
			var transactionHandle = apiSession?.SqlExecutionHandle != null;
			var roles = new Dictionary<string, bool>();
			string userDefWorld = null, userLocale = null;

			// A null return means success. Through ref it replaces username with the USERID from
			// the database and fills roles, def world and locale. A non-null tuple is a failure
			// and is passed straight back.
			var failed = UserTableLookUp(ref username, mandantId, personalTerms, pfgTerms, interfaceTerms, pwChanging, password, useUserId, ref roles, ref userDefWorld,
				ref userLocale, useAuthentication, useSalt, transactionHandle, env, source);
			if (failed != null)
				return failed;

			// roles comes from GetRolesOfUser inside the lookup; an empty dictionary fails here
			// only when credentials are checked.
			if (useAuthentication && roles.Count == 0)
			{
				LogWrapper.Write($"[INVALID LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, Reason=NoRole", LogCategories.Security);
				return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.NoRole, null);
			}

			// Stays null when mandantId is not positive or the mandator's CURRENCY text does not
			// parse.
			LHCurrencies? currency = null;
			// A mandantId of 0 or less skips every mandator check, and the token is created with
			// that id.
			if (mandantId > 0)
			{
				// GetAllMandators returns only active mandators, so an inactive one is reported as
				// MandatorDoesNotExist.
				if (!GetAllMandators(env).TryGetValue(mandantId, out var mandator))
				{
					LogWrapper.Write($"[INVALID LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, Reason=MandatorDoesNotExist", LogCategories.Security);
					return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.MandatorDoesNotExist, null);
				}
				// username now holds the USERID read from the database, which is the column
				// GetUserClients filters on.
				if (useAuthentication && !GetUserClients(username, apiSession).Contains(mandantId))
				{
					LogWrapper.Write($"[INVALID LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, Reason=NoMandatorRight", LogCategories.Security);
					return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.NoMandatorRight, null);
				}
				// Parsing ignores case; an empty or unmatched CURRENCY leaves currency null.
				if (Enum.TryParse(mandator.Item2, true, out LHCurrencies mandatorCurrency))
					currency = mandatorCurrency;
			}

			// An empty def world, which is what a DBNull DEFWORLD gives after ToString, becomes
			// "DEF".
			var token = SecurityTokenAuthenticator.CreateToken(_context.InstallId, mandantId, username, userLocale, string.IsNullOrEmpty(userDefWorld) ? "DEF" : userDefWorld, currency, source);
			LogWrapper.Write($"[LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, Source={source}", LogCategories.Security);
			return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.Succeeded, token);
		}

		/// <param name="env">used for mocking</param>
		private Tuple<AuthenticationResult, SecurityToken> UserTableLookUp(ref string username, int mandantId, string[] personalTerms, string[] pfgTerms,
	        string[] interfaceTerms, bool pwChanging, string password, bool useUserId, ref Dictionary<string, bool> roles, ref string userDefWorld,
	        ref string userLocale, bool useAuthentication, bool useSalt, bool transactionHandle, IAppContext env, TokenSource source)
		{
			// Holds either the login name or the user id; useUserId picks the column it is
			// compared with in the query.
			var dict = new Dictionary<string, object> { { "userid", username } };

			// Build up query for usertype(personal/technical)
			var sb = new StringBuilder();
			// Personal and interface terms are merged into one ACCTYPE filter. pfgTerms are not
			// part of it; they are compared with USERACC later.
			var terms = new List<string>();

			if (personalTerms != null)
				terms.AddRange(personalTerms);

			if (interfaceTerms != null)
				terms.AddRange(interfaceTerms);

			if (terms.Any())
			{
				// With two terms this appends " AND (ACCTYPE = @pt0 OR ACCTYPE = @pt1 )". Only
				// parameter names enter the SQL text; the values are bound. With no terms sb stays
				// empty and ACCTYPE is not filtered.
				for (var i = 0; i < terms.Count; i++)
				{
					var par = $"pt{i}";
					sb.Append(i == 0 ? " AND (" : " OR ").Append("ACCTYPE = @" + par);
					if (i == terms.Count - 1) sb.Append(" )");
					dict.Add(par, terms[i]);
				}
			}

			// The install's default locale is both the SQL fallback for a missing USERLOCALE and
			// the language used to build the inactive-state text below.
			var sprache = CallableFactory.Call<IAdminApi>().GetDefaultLocale(_context.InstallId);
			dict.Add("deflocale", sprache);

			var sqlUser = new Statement($"SELECT PASSWD, ACCDOM, ACCTYPE, DEFWORLD, USERACC, ISNULL(USERLOCALE, @deflocale) USERLOCALE, USERID, PWCHANGEDATE FROM T_OBJ26 WHERE {(useUserId ? "USERID" : "LOGIN")} = @userid {sb}", dict);

			// Uses the session's handle when InnerAuthenticate found one; otherwise the pool.
			using (var set = !transactionHandle ? _context.ExecuteQuery<DataSetRecordSet>(sqlUser, false, false) :
				env.Find<IApiSession>(RuleArgNames.Session).SqlExecutionHandle.ExecuteQuery(sqlUser, 0, 0))
			{
				// Also reached when the user exists but its ACCTYPE is outside the given terms.
				if (set.Count == 0)
				{
					LogWrapper.Write($"[INVALID LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, Reason=UserDoesNotExist", LogCategories.Security);
					return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.UserDoesNotExist, null);
				}

				using (var reader = set.CreateDataReader())
				{
					// Every returned row is checked and any failing row returns at once. With
					// duplicate rows all must pass, and the ref outputs keep the last row's
					// values.
					while (reader.Read())
					{
						// Later steps (roles, client rights, token) use the database USERID even
						// when the caller logged in by login name.
						username = reader["USERID"].ToString();
						userDefWorld = reader["DEFWORLD"].ToString();
						userLocale = reader["USERLOCALE"].ToString();

						var useracc = reader["USERACC"];
						// USERACC is compared with the LangHelper text for the lowercased first
						// two letters of the default locale, e.g. "de-DE" gives "de". Substring(0,
						// 2) throws for a locale shorter than two characters.
						if (useracc != null && useracc.ToString() == LangHelper.T(LangHelper.FromString(sprache.Substring(0, 2).ToLower()), "6740#Inaktiv")) // Inaktiv
						{
							LogWrapper.Write($"[INVALID LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, Reason=UserInactive", LogCategories.Security);
							return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.UserInactive, null);
						}

						// A DBNull type also ends up as an empty string through ToString.
						var acctype = reader["ACCTYPE"]?.ToString() ?? string.Empty;
						// Accounts whose type is listed in interfaceTerms may only log in with
						// TokenSource.Webservice. This runs before the password check, so no salt
						// is consumed for them.
						if (interfaceTerms != null && interfaceTerms.Contains(acctype) && source != TokenSource.Webservice)
						{
							LogWrapper.Write($"[INVALID LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, AccountType={acctype}, Source={source}, Reason=OnlyWebServiceLoginAllowed", LogCategories.Security);
							return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.OnlyWebServiceLoginAllowed, null);
						}

						// Stays true when credentials are not checked.
						var passwordOk = true;
						if (useAuthentication)
						{
							// useSalt selects exactly one check. Salted: IsValid must find and
							// consume a salt. Unsalted: the client must send ComputeHash(stored
							// hash + "Simple"), with an empty stored hash first replaced by the
							// hash of the empty string.
							var dbpassword = reader["PASSWD"] != null ? reader["PASSWD"].ToString() : "";
							// first try the different hash with salt and then without salt
							passwordOk = useSalt && IsValid(dbpassword, password) ||
										 !useSalt && CyroTix.Toolkit.Util.Util.ComputeHash((string.IsNullOrEmpty(dbpassword) ? CyroTix.Toolkit.Util.Util.ComputeHash("") : dbpassword) + "Simple") == password;

							// The salted branch has already consumed a matching salt before this
							// point; a failed salted check consumes nothing.
							if (!passwordOk)
							{
								LogWrapper.Write($"[INVALID LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, Reason=InvalidPassword", LogCategories.Security);
								return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.PasswordInvalid, null);
							}
						}

						// Replaces the dictionary passed in by ref. Lookup uses the database
						// USERID.
						roles = GetRolesOfUser(username, env);

						// USERACC is compared as an object with each term, so a DBNull value
						// matches none. Matching users need at least one role flagged as personnel
						// functional group, i.e. a true value in roles.
						if (pfgTerms != null && pfgTerms.Contains(useracc))
						{
							if (roles.Where(role => role.Value).ToList().Count == 0)
							{
								LogWrapper.Write($"[INVALID LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, Reason=NoPersonelFunctionGroup", LogCategories.Security);
								return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.NoPersonelFunctionGroup, null);
							}
						}

						// A DBNull world falls back to "DEF", which the folder check lowercases,
						// giving defx/view/def under the install's data path.
						var defwelt = reader["DEFWORLD"] != DBNull.Value ? reader["DEFWORLD"].ToString() : "DEF";

						// the folder DefReaderApi reads the world's views from (defx/view/<world>; worlds are named in lower case)
						if (!Directory.Exists(Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(_context.InstallId), "defx", "view", defwelt.ToLowerInvariant())))
						{
							LogWrapper.Write($"[INVALID LOGIN]: InstallId={_context.InstallId}, Username={username}, MandantId={mandantId}, Reason=NoDefWorld", LogCategories.Security);
							return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.NoDefWorld, null);
						}

						// The password-age check is skipped while the password is being changed
						// and whenever credentials are not checked.
						if (useAuthentication && !pwChanging)
						{
							var dbPwChangeDate = reader["PWCHANGEDATE"];

							// A missing change date means the password never expires.
							if (dbPwChangeDate != null && !(dbPwChangeDate is DBNull))
							{
								// Read as a number of days, since it is passed to AddDays; 0 or
								// less disables expiry.
								var pwMaxTime = SvoAccessManager.Instance(_context.InstallId)[0].IntEntry("Security.RightsManagement.PwMaxTime");
								if (pwMaxTime > 0)
								{
									// if any role has enabled PwPolicy, we must check if the password is still ok
									var hasRoleWithPwPolicyEnabled = false;
									// Stops at the first role with the policy enabled. The flag is
									// not reset per role, but a true value breaks out at once, so
									// a later role can only turn it from false to true.
									foreach (var role in roles)
									{
										// The query only finds a row whose name equals its
										// roletree, so a sub-role returns no row and leaves the
										// flag as it was.
										using (var set2 = !transactionHandle ? _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT PWPOLICY FROM T_ROLE where Name = @role AND roletree = @role", new Dictionary<string, object> { { "role", role.Key } }), false, false) :
											env.Find<IApiSession>(RuleArgNames.Session).SqlExecutionHandle.ExecuteQuery(
										new Statement("SELECT PWPOLICY FROM T_ROLE where Name = @role AND roletree = @role", new Dictionary<string, object> { { "role", role.Key } }), 0, 0))
										{
											using (var reader2 = set2.CreateDataReader())
											{
												// A NULL PWPOLICY counts as enabled; otherwise the
												// column's boolean value decides.
												while (reader2.Read())
												{
													// if the role is no old one and has the PwPolicy disabled, expiration must not fail
													hasRoleWithPwPolicyEnabled = reader2.IsDBNull(0) ? true : Convert.ToBoolean(reader2["PWPOLICY"]);
												}
											}
										}
										// One enabling role is enough to apply expiry.
										if (hasRoleWithPwPolicyEnabled)
											break;
									}
									if (hasRoleWithPwPolicyEnabled)
									{
										// Only the date parts are compared, against the current
										// UTC date. With PwMaxTime 90, a change on day D is
										// accepted through day D+90 and expired from D+91. This
										// failure is returned without a log entry.
										var pwDate = Convert.ToDateTime(dbPwChangeDate);
										if (pwDate.AddDays(pwMaxTime).Date < DateTime.UtcNow.Date)
											return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.PwExpired, null);
									}
								}
							}
						}
					}
				}
			}

			// null tells InnerAuthenticate that every check passed.
			return null;
		}

		/// <summary>
		/// this method will works without a password and with a limited set of informations
		/// it does not check any credentials, use it only if you want to authenticate an incomming request from the background processes
		/// </summary>
		/// <param name="username"></param>
		/// <param name="installId"></param>
		/// <param name="mandantId"></param>
		/// <param name="locale"></param>
		/// <returns></returns>
		public Tuple<AuthenticationResult, SecurityToken> AuthenticateDmSession(string username, string installId, int mandantId, string locale)
		{
			// Touches no database: the token uses locale "de-DE" when none is given, world "def",
			// no currency and TokenSource.System.
			return new Tuple<AuthenticationResult, SecurityToken>(AuthenticationResult.Succeeded,
				SecurityTokenAuthenticator.CreateToken(installId, mandantId, username, string.IsNullOrEmpty(locale) ? "de-DE" : locale, "def", default(LHCurrencies?), TokenSource.System, true));
		}

        /// <summary>
        /// Gets up the roles of user.
        /// </summary>
        /// <param name="username">The username.</param>
		/// <param name="env"> Used for mocking</param>
        /// <returns></returns>
        private Dictionary<string, bool> GetRolesOfUser(string username, IAppContext env)
        {
            // Maps each role name to whether it is flagged as personnel functional group.
            var roles = new Dictionary<string, bool>();
            // Role1 rows are every role in the same tree whose lft lies inside the lft..rgt range
            // of a role assigned to the user, i.e. the assigned roles and all their descendants.
            // Ordering by lft reads parents before children.
            var sql = new Statement(@"SELECT role1.name, role1.pers_functionalgroup, COUNT(role2.Name) AS lvl, role1.G, role1.lft, role1.rgt, role1.ICON FROM T_Role role1 INNER JOIN T_Role role2 ON (role1.roletree = role2.roletree AND  role1.lft BETWEEN role2.lft AND role2.rgt) INNER JOIN T_USERROLE ON T_USERROLE.ROLEID = role2.G INNER JOIN T_OBJ26 ON T_OBJ26.G = T_USERROLE.USERID WHERE T_OBJ26.USERID = @username GROUP BY role1.Name, role1.G, role1.lft, role1.rgt, role1.ICON, role1.pers_functionalgroup order by role1.lft, COUNT(role2.Name)", new Dictionary<string, object> { { "username", username } });
            // Uses the session's handle if env holds a session with one; otherwise the pool.
            using (var set = env != null && env.Find<IApiSession>(RuleArgNames.Session) != null && env.Find<IApiSession>(RuleArgNames.Session).SqlExecutionHandle != null
                ? env.Find<IApiSession>(RuleArgNames.Session).SqlExecutionHandle.ExecuteQuery(sql, 0, 0)
                : _context.ExecuteQuery<DataSetRecordSet>(sql, false, false))
            {
                // A repeated name keeps its first flag. A NULL pers_functionalgroup counts as
                // false.
                using (var reader = set.CreateDataReader())
                    while (reader.Read())
                        if (!roles.ContainsKey(reader["name"].ToString()))
                            roles.Add(reader["name"].ToString(), reader["pers_functionalgroup"] != DBNull.Value && Convert.ToBoolean(reader["pers_functionalgroup"]));
            }
            return roles;
        }

        /// <summary>
        /// Returns only active mandators (NONACTIVE 0 or NULL), keyed by CLIENTID with name and
        /// currency text. A null env uses the pool.
        /// </summary>
        private Dictionary<int, Tuple<string, string>> GetAllMandators(IAppContext env)
        {
            var mandators = new Dictionary<int, Tuple<string, string>>();
            var useTransactionHandle = env != null && env.Find<IApiSession>(RuleArgNames.Session) != null && env.Find<IApiSession>(RuleArgNames.Session).SqlExecutionHandle != null;

            var sql = new Statement("SELECT T_MANDANT.CLIENTNAME, T_MANDANT.CLIENTID, T_MANDANT.CURRENCY FROM T_MANDANT WHERE (T_MANDANT.NONACTIVE = 0 OR T_MANDANT.NONACTIVE IS NULL)");
            using (var set = !useTransactionHandle ?
                _context.ExecuteQuery<DataSetRecordSet>(sql, false, false) :
                env.Find<IApiSession>(RuleArgNames.Session).SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
            {
                using (var reader = set.CreateDataReader())
                {
                    while (reader.Read())
                    {
                        var clientId = Convert.ToInt32(reader["CLIENTID"]);
                        // The first row for a client id wins; later duplicates are ignored.
                        if (!mandators.ContainsKey(clientId))
                            mandators.Add(clientId, new Tuple<string, string>(reader["CLIENTNAME"].ToString(), reader["CURRENCY"].ToString()));
                    }
                }
            }
            return mandators;
        }

        /// <summary>
        /// Gets up the user.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="apiSession"> </param>
        /// <returns></returns>
        public User BuildUpUser(string username, IApiSession apiSession)
        {
            // Stays null when no row matches.
            User user = null;

            // Looks the user up by USERID, not LOGIN; the argument becomes the User's Username.
            var sql = new Statement(@"SELECT G, PASSWD, ACCDOM, ACCTYPE, DEFWORLD, USERACC, USERLOCALE, LOGIN FROM T_OBJ26 WHERE USERID = @userid", new Dictionary<string, object> { { "userid", username } });
            using (var set = apiSession?.SqlExecutionHandle == null ?
                _context.ExecuteQuery<DataSetRecordSet>(sql, false, false) :
                apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
            {
                using (var reader = set.CreateDataReader())
                    while (reader.Read())
                    {
                        // The last row wins. A DBNull column is not null, so it becomes an empty
                        // string through ToString, including Locale.
                        user = new User(username)
                        {
                            UserId = new Guid(reader["G"].ToString()),
                            LoginName = reader["LOGIN"] != null ? reader["LOGIN"].ToString() : "",
                            DefPath = reader["DEFWORLD"] != null ? reader["DEFWORLD"].ToString() : "",
                            DomainUserName = reader["ACCDOM"] != null ? reader["ACCDOM"].ToString() : "",
                            UserType = reader["ACCTYPE"] != null ? reader["ACCTYPE"].ToString() : "",
                            Locale = reader["USERLOCALE"] != null ? reader["USERLOCALE"].ToString() : null
                        };
                    }
            }

            return user;
        }

        /// <summary>
        /// Gets up role list.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="apiSession"> </param>
        /// <param name="domainAuthentication"> </param>
        /// <returns></returns>
        public RoleList BuildUpRoleList(User user, IApiSession apiSession, bool domainAuthentication = false)
        {
            // A null user gets a new, empty list that is attached to nothing.
            if (user == null)
                return new RoleList();
            if (user.Roles == null)
                user.Roles = new RoleList();
            // Existing entries in user.Roles are kept and the directly assigned roles are added on
            // top.
            foreach (var role in GetUserRoles(user.Username, apiSession))
            {
                user.Roles.AddRole(role);
            }

            // The result is the Roles of the user that UserPool holds under this install and
            // username, not the list of the argument itself.
            return UserPool.Instance.Get(new UserKey(_context.InstallId,user.Username)).Roles;
        }

        /// <summary>
        /// Gets up list of user clients.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="apiSession"> </param>
        /// <returns></returns>
        public IReadOnlyList<int> GetUserClients(string username, IApiSession apiSession)
        {
            var clientList = new List<int>();

            // Administrators get every active mandator without any role lookup.
            if (CallableFactory.Call<IRightsApiExtended>().CheckGlobalRights(_context.InstallId, username, GlobalRights.Administrator))
                return GetAllMandators(null).Keys.ToList();

            // Other users get the active mandators that T_MANDANT_USER links to any role in the
            // trees at or below their assigned roles; DISTINCT removes repeats.
            var sql = new Statement(@"SELECT DISTINCT dbo.T_MANDANT.CLIENTID 
                              FROM T_Role role1 
                              INNER JOIN T_Role role2 ON (role1.roletree = role2.roletree AND  role1.lft BETWEEN role2.lft AND role2.rgt) 
                              INNER JOIN T_USERROLE ON T_USERROLE.ROLEID = role2.G 
                              INNER JOIN T_OBJ26 ON T_OBJ26.G = T_USERROLE.USERID 
                              INNER JOIN dbo.T_MANDANT_USER ON role1.NAME = dbo.T_MANDANT_USER.ROLE
                              INNER JOIN dbo.T_MANDANT ON dbo.T_MANDANT_USER.CLIENTID = dbo.T_MANDANT.CLIENTID
                              WHERE T_OBJ26.USERID = @username and (T_MANDANT.NONACTIVE = 0 OR T_MANDANT.NONACTIVE IS NULL)", new Dictionary<string, object> { { "username", username } });
            using (var set = apiSession?.SqlExecutionHandle == null ?
                _context.ExecuteQuery<DataSetRecordSet>(sql, false, false) :
                    apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
            {
                using (var reader = set.CreateDataReader())
                    while (reader.Read())
                        clientList.Add(Convert.ToInt32(reader["CLIENTID"]));
            }

            return clientList;
        }

        /// <summary>
        /// Gets up list of user clients.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="apiSession"> </param>
        /// <returns></returns>
        public IReadOnlyList<ClientContext> GetUserClientNames(string username, IApiSession apiSession = null)
        {
            var clientList = new List<ClientContext>();

            // Same administrator rule as GetUserClients, but returns id and name pairs.
            if (CallableFactory.Call<IRightsApiExtended>().CheckGlobalRights(_context.InstallId, username, GlobalRights.Administrator))
            {
                foreach (var client in GetAllMandators(null))
                {
                    clientList.Add(new ClientContext(client.Key, client.Value.Item1));
                }
                return clientList;
            }

            var sql = new Statement(@"SELECT DISTINCT dbo.T_MANDANT.CLIENTNAME, dbo.T_MANDANT.CLIENTID
                              FROM T_Role role1 
                              INNER JOIN T_Role role2 ON (role1.roletree = role2.roletree AND  role1.lft BETWEEN role2.lft AND role2.rgt) 
                              INNER JOIN T_USERROLE ON T_USERROLE.ROLEID = role2.G 
                              INNER JOIN T_OBJ26 ON T_OBJ26.G = T_USERROLE.USERID 
                              INNER JOIN dbo.T_MANDANT_USER ON role1.NAME = dbo.T_MANDANT_USER.ROLE
                              INNER JOIN dbo.T_MANDANT ON dbo.T_MANDANT_USER.CLIENTID = dbo.T_MANDANT.CLIENTID
                              WHERE T_OBJ26.USERID = @username and (T_MANDANT.NONACTIVE = 0 OR T_MANDANT.NONACTIVE IS NULL)", new Dictionary<string, object> { { "username", username } });
            using (var set = apiSession?.SqlExecutionHandle == null ?
                _context.ExecuteQuery<DataSetRecordSet>(sql, false, false) :
                    apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
            {
                using (var reader = set.CreateDataReader())
                    while (reader.Read())
                        clientList.Add(new ClientContext(Convert.ToInt32(reader["CLIENTID"]), reader["CLIENTNAME"].ToString()));
            }

            return clientList;
        }

        public Dictionary<int, Tuple<string, string>> GetUserClientIdList(string username, IApiSession apiSession)
        {
            var clientList = new Dictionary<int, Tuple<string, string>>();

            // The administrator path returns the GetAllMandators dictionary with currency text.
            if (CallableFactory.Call<IRightsApiExtended>().CheckGlobalRights(_context.InstallId, username, GlobalRights.Administrator))
                return GetAllMandators(null);

            var sql = new Statement(@"SELECT DISTINCT dbo.T_MANDANT.CLIENTNAME, dbo.T_MANDANT.CLIENTID, dbo.T_MANDANT.CURRENCY
                                FROM T_Role role1 
                                INNER JOIN T_Role role2 ON (role1.roletree = role2.roletree AND  role1.lft BETWEEN role2.lft AND role2.rgt) 
                                INNER JOIN T_USERROLE ON T_USERROLE.ROLEID = role2.G 
                                INNER JOIN T_OBJ26 ON T_OBJ26.G = T_USERROLE.USERID 
                                INNER JOIN dbo.T_MANDANT_USER ON role1.NAME = dbo.T_MANDANT_USER.ROLE
                                INNER JOIN dbo.T_MANDANT ON dbo.T_MANDANT_USER.CLIENTID = dbo.T_MANDANT.CLIENTID
                                WHERE T_OBJ26.USERID = @username and (T_MANDANT.NONACTIVE = 0 OR T_MANDANT.NONACTIVE IS NULL)", new Dictionary<string, object> { { "username", username } });
            using (var set = apiSession?.SqlExecutionHandle == null ?
                _context.ExecuteQuery<DataSetRecordSet>(sql, false, false) :
                    apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
            {
                // The indexer overwrites, so for a repeated client id the last row wins, unlike
                // the first-wins rule in GetAllMandators.
                using (var reader = set.CreateDataReader())
                    while (reader.Read())
                        clientList[Convert.ToInt32(reader["CLIENTID"])] =
                            new Tuple<string, string>(reader["CLIENTNAME"].ToString(), reader["CURRENCY"].ToString());
            }

            return clientList;
        }

	    /// <summary>
        /// Gets the roles of a user.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="apiSession"> </param>
        /// <returns></returns>
        public List<Role> GetUserRoles(string username, IApiSession apiSession)
        {
            // Only directly assigned roles are read here; their trees are filled by
            // BuildUpSubRoles below.
            var sql = new Statement("SELECT T_Role.* FROM (T_OBJ26 INNER JOIN T_UserRole ON T_OBJ26.G = T_UserRole.UserID) INNER JOIN T_Role ON T_UserRole.RoleID = T_Role.G WHERE T_OBJ26.USERID = @username", new Dictionary<string, object> { { "username", username } });
            using (var set = apiSession?.SqlExecutionHandle == null ?
                _context.ExecuteQuery<DataSetRecordSet>(sql, false, false) :
                    apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
            {
                using (var reader = set.CreateDataReader())
                {
                    var roles = new List<Role>();
                    while (reader.Read())
                    {
                        var role = new Role { Name = reader["NAME"].ToString() };

                        //if not there, add it.. but with incomplete info
                        RolePool.Instance[new RoleKey(_context.InstallId, reader["NAME"].ToString())] = role;

                        // Row data are loaded, then global rights before table and field rights,
                        // then sub-roles, which need RoleTree from the row.
                        role.FillFromDataTableReader(reader);
                        BuildUpGlobalRight(role, apiSession);
                        BuildUpTableRight(role, apiSession);
                        BuildUpFieldRight(role, apiSession);
                        BuildUpSubRoles(role, apiSession);
                        roles.Add(role);
                    }

                    return roles;
                }
            }
        }

        /// <summary>
        /// Builds up restriction manager.
        /// </summary>
        /// <param name="rolenames"> </param>
        /// <param name="apiSession"> </param>
        /// <param name="calculateFormulas"></param>
        /// <param name="personnelFunction"></param>
        /// <returns></returns>
        public RestrictionManager BuildUpRestrictionManager(string[] rolenames, IApiSession apiSession, bool calculateFormulas, PersonnelFunction personnelFunction)
        {
            // One manager collects the restrictions of all given role names.
            var restricMang = new RestrictionManager();

            foreach (var rolename in rolenames)
            {
                var sql = new Statement("SELECT F2, F3, G, ISANDRESTRICTION FROM T_RESTRICT WHERE F1 = @rolename", new Dictionary<string, object> { { "rolename", rolename } });
                using (var set = apiSession?.SqlExecutionHandle == null ?
                    _context.ExecuteQuery<DataSetRecordSet>(sql, true, false) :
                        apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
                {
                    using (var reader = set.CreateDataReader())
                    {
                        while (reader.Read())
                        {
                            // Each row's F2 becomes the table target and G the id.
                            // IsAndRestriction is true only when the column is not NULL and equals
                            // 1.
                            var rest = new UserRestriction
                            {
                                RestrictionTarget = new DbTableRestrictionTarget(reader["F2"].ToString()),
                                Id = (Guid)reader["G"],
                                Owner = rolename,
                                IsAndRestriction = !reader.IsDBNull(reader.GetOrdinal("ISANDRESTRICTION")) && Convert.ToInt32(reader["ISANDRESTRICTION"]) == 1
                            };
                            // F3 is the filter text; when calculateFormulas is set, formulas in it
                            // are computed for personnelFunction before SetFilter.
                            var filter = reader["F3"].ToString();
                            if (calculateFormulas)
                                filter = Formula.Formula.FormulaFactory.CalcFormulasInFilter(filter, personnelFunction);
                            rest.SetFilter(filter);

                            restricMang.Add(rest);
                        }
                    }
                }
            }

            return restricMang;
        }

		/// <summary>
		/// Returns a cached token for the heartbeat user per install and mandator, e.g. install "A"
		/// with mandator 3 uses key "A__3". forceNew drops the cached entry first.
		/// </summary>
		public static SecurityToken GetSessionToken(string installId, int mandantId, bool forceNew = false, Func<int, string, SecurityToken> tokenGenerator = null)
	    {
			try
			{
				var key = $"{installId}__{mandantId}";

				if (forceNew)
					_sessionTokens.RemoveSafe(key);

				// Created lazily through CreateToken when the key is missing.
				var generatedToken = _sessionTokens.TryGetValueOrCreate(key, () => CreateToken(installId, mandantId, tokenGenerator));
				// If SecurityTokenManager no longer resolves the token's Secret, the entry is
				// dropped and creation is tried once more.
				if (generatedToken != null && SecurityTokenManager.ResolveToken(generatedToken.Secret) == null)
				{
					_sessionTokens.Remove(key);
					generatedToken = _sessionTokens.TryGetValueOrCreate(key, () => CreateToken(installId, mandantId, tokenGenerator));
				}

				try
				{
					// Creation failed, e.g. the heartbeat user could not be authenticated.
					if (generatedToken == null)
						return null;

					// The token is validated through IRightsApi. An invalid one is evicted, so the
					// next call creates a new one, while this call returns null.
					if (CallableFactory.Call<IRightsApi>().ValidateToken(generatedToken.Token))
						return generatedToken;

					_sessionTokens.Remove(key);
					return null;
				}
				catch (Exception ex)
				{
					// Every exception is logged with the heartbeat user name and turned into null;
					// the outer catch does the same for key, cache and creation failures.
					LogWrapper.LogException(ex, $"unable to obtain {UserId} token for: {installId} / {mandantId}");
					return null;
				}
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, $"unable to obtain {UserId} token for: {installId} / {mandantId}");
				return null;
			}
		}

		/// <summary>
		/// A given generator receives mandantId first and installId second.
		/// </summary>
		private static SecurityToken CreateToken(string installId, int mandantId, Func<int, string, SecurityToken> tokenGenerator = null)
		{
			if (tokenGenerator != null)
				return tokenGenerator(mandantId, installId);

			// Otherwise the heartbeat user is authenticated as a scheduler through the pooled
			// factory for that install.
			var tuple = VfmFactoryPool.Instance.Get(installId).AuthenticateScheduleUser(UserId, mandantId, null, null, null);
			if (tuple == null || tuple.Item2 == null)
				return null;

			return tuple.Item2;
		}

		/// <summary>
		/// User name used for heartbeat tokens and their log messages.
		/// </summary>
		private const string UserId = "SYSTEMHEARTBEAT";
		/// <summary>
		/// Cache shared by all instances and installs; the key combines install id and mandator id.
		/// </summary>
		private static readonly ThreadSafeDictionary<string, SecurityToken> _sessionTokens = new ThreadSafeDictionary<string, SecurityToken>();

        /// <summary>
        /// Fills up subroles of a role
        /// </summary>
        /// <param name="role"></param>
        /// <param name="apiSession"> </param>
        public void BuildUpSubRoles(Role role, IApiSession apiSession)
        {
            // currentLevel holds the starting role's level, pLevel and parentRole the last placed
            // row, and roleStack the most recent role seen at each level.
            int currentLevel = 0, pLevel = 0;
            Role parentRole = null, pRole = role;
            var parentID = Guid.Empty;

            var roleStack = new SortedDictionary<int, Role>();

            (role.SubRoleList as RoleList)?.RoleLst.Clear();
            // lvl counts the rows of the tree whose lft..rgt range contains the row, so it is the
            // depth with the root at 1. Ordering by lft gives a pre-order walk.
            var sql = new Statement(@"SELECT role1.NAME, role1.G, role1.ROLETREE, role1.LFT, role1.RGT, role1.PERS_FUNCTIONALGROUP, role1.ICON, role1.STARTDATE, role1.ENDDATE, role1.PWPOLICY, COUNT(role2.Name) AS lvl FROM T_Role role1 INNER JOIN T_Role role2 ON (role1.roletree = role2.roletree AND  role1.lft BETWEEN role2.lft AND role2.rgt) WHERE role1.roletree = @roletree GROUP BY role1.name, role1.G, role1.roletree, role1.lft, role1.rgt, role1.pers_functionalgroup, role1.ICON, role1.STARTDATE, role1.ENDDATE, role1.PWPOLICY order by role1.lft, COUNT(role2.Name)", new Dictionary<string, object> { { "roletree", role.RoleTree } });
            using (var set = apiSession?.SqlExecutionHandle == null ?
                _context.ExecuteQuery<DataSetRecordSet>(sql, false, false) :
                    apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
            {
                using (var reader = set.CreateDataReader())
                {
                    while (reader.Read())
                    {
                        // The starting role's own row sets the baseline level and seeds the stack
                        // with the role itself.
                        if (reader["NAME"].ToString() == role.Name)
                        {
                            parentID = new Guid(reader["G"].ToString());
                            currentLevel = Convert.ToInt32(reader["lvl"]);
                            parentRole = role;
                            pLevel = currentLevel;
                            roleStack.Add(currentLevel, role);
                        }
                        // Rows not deeper than currentLevel are skipped. currentLevel is 0 until
                        // the starting role's row is read and then holds that row's level.
                        if (Convert.ToInt32(reader["lvl"]) <= currentLevel)
                            continue;
                        // Every placed row becomes a full Role with global, table and field
                        // rights, in that order.
                        var newRole = new Role();
                        newRole.FillFromDataTableReader(reader);
                        BuildUpGlobalRight(newRole, apiSession);
                        BuildUpTableRight(newRole, apiSession);
                        BuildUpFieldRight(newRole, apiSession);

                        // Example with the starting role at level 1 and rows A(2), B(3), C(3),
                        // D(2): A is deeper than pLevel 1 and becomes a child of the role; B is
                        // deeper than 2 and becomes a child of A; C is not deeper than 3, so it
                        // joins roleStack[2], which is A; D joins roleStack[1], the role.
                        if (Convert.ToInt32(reader["lvl"]) > pLevel)
                        {
                            if (parentRole != null)
                            {
                                if (parentRole.SubRoleList is RoleList subRoleList)
                                {
                                    // When a deeper row follows, the previous row's sub-role list
                                    // is cleared before this first child is added.
                                    subRoleList.RoleLst.Clear();
                                    subRoleList.AddRole(newRole);
                                }

                                newRole.ParentRoleId = parentRole.RoleId;
                            }
                        }
                        else if (roleStack.ContainsKey(Convert.ToInt32(reader["lvl"]) - 1))
                        {
                            if (roleStack[Convert.ToInt32(reader["lvl"]) - 1].SubRoleList is RoleList subRoleList)
                                subRoleList.AddRole(newRole);
                            newRole.ParentRoleId = roleStack[Convert.ToInt32(reader["lvl"]) - 1].RoleId;
                        }
                        else
                        {
                            // No stack entry exists one level up, so the row is attached to the
                            // starting role with its id as parent.
                            if (pRole.SubRoleList is RoleList subRoleList)
                                subRoleList.AddRole(newRole);
                            newRole.ParentRoleId = parentID;
                        }

                        // Updating the tracking state and replacing the stack entry lets later
                        // rows at deeper levels find the most recent parent at each level.
                        parentRole = newRole;
                        pLevel = Convert.ToInt32(reader["lvl"]);
                        if (roleStack.ContainsKey(Convert.ToInt32(reader["lvl"])))
                            roleStack.Remove(Convert.ToInt32(reader["lvl"]));
                        roleStack.Add(Convert.ToInt32(reader["lvl"]), newRole);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first GlobalRight in role.Rights is checked, so BuildUpGlobalRight must run
        /// first. Without Administrator the assigned table rights are read; with it, every table
        /// gets all rights.
        /// </summary>
        public void BuildUpTableRight(Role role, IApiSession apiSession = null)
        {
            var bAddAll = true;

            if (role.Rights.Find(elem => elem is GlobalRight) is GlobalRight groRight)
            {
                if (groRight.GblRightList.Contains(Convert.ToInt32(GlobalRights.Administrator)))
                    bAddAll = false;
            }

            if (bAddAll)
            {
                var sql = new Statement(@"SELECT DISTINCT T_TableRight.TableRight, T_TableRight.TableNo, T_TableRight.G AS tblRightID FROM T_TableRight INNER JOIN T_TableRightRole ON T_TableRight.G = T_TableRightRole.RightID where T_TableRightRole.Role = @role", new Dictionary<string, object> { { "role", role.Name } });
                using (var set = apiSession?.SqlExecutionHandle == null ?
                    _context.ExecuteQuery<DataSetRecordSet>(sql, true, false) : apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
                {
                    using (var reader = set.CreateDataReader())
                        while (reader.Read())
                        {
                            var showTable = Convert.ToInt32(reader["TableNo"]);
                            // The stored integer is cast to the TableRights flag set.
                            var tableRight = (TableRights)Convert.ToInt32(reader["TableRight"]);
                            var tblRight = new TableRight(showTable, tableRight) { RightID = new Guid(reader["tblRightID"].ToString()) };
                            role.Rights.Add(tblRight);
                        }
                }
            }
            // create rights for each table
            else
            {
                // One TableRight with all flags is added for each table key of the install's DB
                // world.
                foreach (var table in DefUtils.DbWorld(_context.InstallId).Tables)
                {
                    var tblRights = GetAllTableRights();
                    var tblRight = new TableRight(table.Key, tblRights);
                    role.Rights.Add(tblRight);
                }
            }
        }

        /// <summary>
        /// Same Administrator test as BuildUpTableRight, but with no else branch: an administrator
        /// role gets no FieldRight entries here.
        /// </summary>
        public void BuildUpFieldRight(Role role, IApiSession apiSession = null)
        {
            var bAddAll = true;

            if (role.Rights.Find(elem => elem is GlobalRight) is GlobalRight groRight)
            {
                if (groRight.GblRightList.Contains(Convert.ToInt32(GlobalRights.Administrator)))
                    bAddAll = false;
            }

            if (bAddAll)
            {
                var sql = new Statement(@"SELECT DISTINCT T_FieldRight.FieldRight, T_FieldRight.TableNo, T_FieldRight.FIELDID, T_FieldRight.G AS fieldRightID FROM T_FieldRight INNER JOIN T_FieldRightRole ON T_FieldRight.G = T_FieldRightRole.RightID where T_FieldRightRole.Role = @role", new Dictionary<string, object> { { "role", role.Name } });
                using (var set = apiSession?.SqlExecutionHandle == null ?
                    _context.ExecuteQuery<DataSetRecordSet>(sql, true, false) :
                        apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
                {
                    using (var reader = set.CreateDataReader())
                        while (reader.Read())
                        {
                            var showTable = Convert.ToInt32(reader["TableNo"]);
                            var fieldid = Convert.ToInt32(reader["FIELDID"]);
                            // The stored integer is cast to FieldRights, paired with table number
                            // and field id.
                            var fieldRight = (FieldRights)Convert.ToInt32(reader["FieldRight"]);
                            var fieldRgt = new FieldRight(fieldid, showTable, fieldRight) { RightID = new Guid(reader["fieldRightID"].ToString()) };
                            role.Rights.Add(fieldRgt);
                        }
                }
            }
        }

        /// <summary>
        /// ORs all TableRights values together, starting from 0; if the members were 1, 2 and 4 the
        /// result would be 7.
        /// </summary>
        private static TableRights GetAllTableRights()
        {
            return Enum.GetValues(typeof(TableRights)).Cast<TableRights>().Aggregate<TableRights, TableRights>(0, (current, tblRight) => current | tblRight);
        }

        /// <summary>
        /// Adds one GlobalRight per row, so a role can hold several. The table and field builders
        /// only check the first one.
        /// </summary>
        public void BuildUpGlobalRight(Role role, IApiSession apiSession = null)
        {
            var sql = new Statement("SELECT T_GlobalRight.GlobalRight, T_GlobalRight.G FROM T_GlobalRightRole INNER JOIN T_GlobalRight ON T_GlobalRightRole.RightID = T_GlobalRight.G where T_GlobalRightRole.Role = @role", new Dictionary<string, object> { { "role", role.Name } });
            using (var set = apiSession?.SqlExecutionHandle == null ?
                _context.ExecuteQuery<DataSetRecordSet>(sql, false, false) :
                    apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0))
            {
                using (var reader = set.CreateDataReader())
                    while (reader.Read())
                    {
                        // The stored text is decoded into a list of integers and compared with
                        // GlobalRights values.
                        var globToRight = BitEncoder.DecodeBits(reader["GlobalRight"].ToString());

                        // A role holding Administrator is given every GlobalRights value.
                        if (globToRight.Contains(Convert.ToInt32(GlobalRights.Administrator)))
                            globToRight = Enum.GetValues(typeof(GlobalRights)).Cast<int>().ToList();

                        var gblRight = new GlobalRight(globToRight) { RightID = new Guid(reader["G"].ToString()) };
                        role.Rights.Add(gblRight);
                    }
            }
        }

        /// <summary>
        /// Gets the role list which is not a direct child from the given role
        /// </summary>
        /// <param name="role"></param>
        /// <param name="allRoles"> </param>
        /// <returns></returns>
        public List<Role> GetRemainingRoleList(Role role, List<Role> allRoles)
        {
            // Returns the root roles (Name = RoleTree) of every tree other than the given role's
            // tree, mapped to objects in allRoles. It always queries the pool.
            var dict = new Dictionary<string, object> { { "role", role.Name } };

            var roleList = new List<Role>();
            using (var set = _context.ExecuteQuery<DataSetRecordSet>(
                new Statement(
                    @"SELECT Name FROM T_Role WHERE Name NOT IN ( SELECT Name FROM T_Role WHERE RoleTree " +
                    @" IN ( SELECT Roletree " +
                    @" FROM T_Role WHERE Name = @role)) AND Name = RoleTree", dict)
                , true, false))
            {
                using (var reader = set.CreateDataReader())
                    while (reader.Read())
                    {
                        // Names missing from allRoles are dropped; for duplicate names the first
                        // object in allRoles is used.
                        var fRole = allRoles.Find(elem => elem.Name == reader["Name"].ToString());
                        if (fRole != null)
                            roleList.Add(fRole);
                    }
            }
            return roleList;
        }

        #endregion
    }
}
