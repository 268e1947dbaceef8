/*
 * Picks and caches the license guard for an install, and implements the named-user variant of that
 * guard. LicenseGuardFactory.Create resolves the install id and the license, falling back to the
 * thread's token and the admin API. It then maps the license's runtime type to a guard and keeps
 * that guard in a dictionary keyed by the license object. A reset of IAdminApi callables, or a
 * full reset, empties that dictionary. NamedUserLicenseGuard decides whether a login may open a
 * session: it looks the user up per source, checks the per-source seat limit from the license and
 * registers each new user it admits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Concurrent;
using CyroTix.Toolkit.License.Legacy;
using CyroTix.Toolkit.License.Minimal;
using CyroTix.Toolkit.License.NamedUser;
using CyroTix.Framework.Logging;

namespace CyroTix.Db.Connection.License
{
    public class LicenseGuardFactory : ILicenseGuardFactory
    {
        /// <summary>
        /// Holds one guard per license object, so a license that compares unequal to a cached one
        /// gets its own guard.
        /// </summary>
        private readonly ConcurrentDictionary<ILicense, ILicenseGuard> _guards =
            new ConcurrentDictionary<ILicense, ILicenseGuard>();

        public LicenseGuardFactory()
        {
            // The handler captures this factory instance and is attached to CallableCache.OnReset;
            // nothing here removes it again.
            CallableCache.OnReset += (interfaceType, method) =>
                {
                    // A null interface type counts as a reset of everything; any other interface
                    // type leaves the cache untouched.
                    if (interfaceType == typeof(IAdminApi) || interfaceType == null)
                    {
                        // if we get a new possibly updated license or want to get rid of cached values ensure that the licenceGuard is recreated completely by just clearing the complete cache
                        _guards.Clear();
                    }
                };
        }

        /// <summary>
        /// An install id must come from the argument or from the thread's security token, otherwise
        /// this throws ArgumentException.
        /// </summary>
        public ILicenseGuard Create(string installId, ILicense license = null)
        {
            installId = installId ?? SecurityToken.InstallIdFromThread();
            if (string.IsNullOrEmpty(installId))
                throw new ArgumentException("installid must be either passed or set on thread");

            // The admin API is asked only when no license is passed. A null answer yields the
            // shared minimal guard, which is not put in the cache.
            license = license ?? CallableFactory.Call<IAdminApi>().GetLicense(installId);

            if (license == null)
                return MinimalLicenseGuard.Instance;

            // Under contention GetOrAdd may run this factory more than once for the same license,
            // so the IRightsApi call can repeat, but only one guard is stored. The stored guard
            // keeps the installId of the call that created it, and later calls with an equal
            // license get that guard whatever installId they pass. Types are tested in order: Opp,
            // concurrent, then named user. Anything else maps to the minimal guard, and that
            // result is cached too.
            return _guards.GetOrAdd(license, currentLicense =>
            {
                var oppLicense = currentLicense as Opp;
                if (oppLicense != null)
                    return new OppBasedLicenseGuard(installId, oppLicense);

                var concurrentLicense = currentLicense as ConcurrentLicense;

                if (concurrentLicense != null)
                {
                    var licenseCustomerId =
                        CallableFactory.Call<IRightsApi>().GetLicenceCustomerId();

                    return new ConcurrentLicenseGuard(installId, licenseCustomerId,
                                                                    concurrentLicense);
                }

                var namedUserLicense = currentLicense as NamedUserLicense;

                if (namedUserLicense != null)
                {
                    var licenseCustomerId =
                        CallableFactory.Call<IRightsApi>().GetLicenceCustomerId();

                    return new NamedUserLicenseGuard(installId, licenseCustomerId,
                                                     namedUserLicense);
                }

                // every other license should derive from our shared ILicense library
                return MinimalLicenseGuard.Instance;
            });
        }
    }

    public class NamedUserLicenseGuard : LicenseGuardAdapter
    {
        /// <summary>
        /// _license is a field of the base class; the base constructor receives the install id and
        /// the customer id.
        /// </summary>
        public NamedUserLicenseGuard(string installId, string licenseCustomerId, NamedUserLicense license) : base(installId, licenseCustomerId)
        {
            // extract our new license model
            _license = license;
        }

        /// <summary>
        /// Returns InvalidLicense before any query if the license is not valid, and Success for a
        /// known user or an admitted new one. Returns FeatureMissing when web or mobile clients are
        /// not licensed, and UserLimitHit when the seat count for the source already meets the
        /// limit. Sources other than FatClient, WebClient and Mobile pass the count step unchecked
        /// and are not registered.
        /// </summary>
        public override LicenseLoginCheckResult CanCreateSession(Server.Network.Lib.Security.ISecurityTokenAuthenticator authenticator, string username, int mandantId, TokenSource source)
        {
            if (!IsValidLicense())
            {
                LogWrapper.Write($"[INVALID LOGIN]: InstallId={InstallId}, Username={username}, MandantId={mandantId}, Reason=NoOpp", LogCategories.Sql);
                return LicenseLoginCheckResult.InvalidLicense;
            }

            var pool = DbConnectionPool.Pool(InstallId);

            // 1. Check if user is known
            var sql = "SELECT * FROM #table(2747)# WHERE #column(2747, 18545)# = @loginname AND #column(2747, 23715)# = @source";

            // Any row for this login name and source means a seat is already held, so the first
            // row read returns Success without counting.
            using (var ds = pool.ExecuteQuery<DataSetRecordSet>(new Statement(sql, new Dictionary<string, object>
            {
                { "loginname", username },
                { "source", SourceToDefCat(source) }
            }), true, false, 0))
            {
                using (var rd = ds.CreateDataReader())
                {
                    while (rd.Read())
                    {
                        // if user is known returns without any error
                        return LicenseLoginCheckResult.Success;
                    }
                }
            }

            // so he is an unknown user
            // 2. Check if license limit reached for desktop/web/mobile users
            sql = "SELECT COUNT(*) as licenseCount FROM #table(2747)# WHERE #column(2747, 23715)# = @source";

            // COUNT(*) yields exactly one row, so the loop body runs once. Example: FatClient with
            // WindowsClientCount 5 and 5 stored desktop rows gives 5 >= 5, so UserLimitHit. With 4
            // rows the user is admitted and inserted, filling the fifth seat.
            using (var ds = pool.ExecuteQuery<DataSetRecordSet>(new Statement(sql, new Dictionary<string, object>
            {
                { "source", SourceToDefCat(source) }
            }), true, false, 0))
            {
                using (var rd = ds.CreateDataReader())
                {
                    while (rd.Read())
                    {
                        var actualCount = Convert.ToInt32(rd["licenseCount"]);

                        if (source == TokenSource.FatClient)
                        {
                            var limit = CurrentLicense.WindowsClientCount;

                            if (actualCount >= limit)
                            {
                                // max count reached for specific source - denied
                                return LicenseLoginCheckResult.UserLimitHit;
                            }
                        }

                        if (source == TokenSource.WebClient)
                        {
                            // For web and mobile the feature check runs before the limit check, so
                            // a missing feature reports FeatureMissing even when seats are free.
                            if (!FeatureLicensed(FeatureEnum.WebClient))
                            {
                                return LicenseLoginCheckResult.FeatureMissing;
                            }

                            var limit = CurrentLicense.WebClientCount;

                            if (actualCount >= limit)
                            {
                                // max count reached for specific source - denied
                                return LicenseLoginCheckResult.UserLimitHit;
                            }
                        }

                        if (source == TokenSource.Mobile)
                        {
                            if (!FeatureLicensed(FeatureEnum.MobileClient))
                            {
                                return LicenseLoginCheckResult.FeatureMissing;
                            }

                            var limit = CurrentLicense.MobileClientCount;

                            if (actualCount >= limit)
                            {
                                // max count reached for specific source - denied
                                return LicenseLoginCheckResult.UserLimitHit;
                            }
                        }
                    }
                }

                // This point is reached only when no limit was hit, and only the three
                // seat-counted sources get a row inserted.
                if (source == TokenSource.WebClient || source == TokenSource.Mobile || source == TokenSource.FatClient)
                {
                    // max count not reached - add new user record
                    var firstName = "";
                    var lastName = "";

                    // get information for newly found user
                    var selectSql =
                        "SELECT #column(126, 2938)# firstname, #column(126, 12)# as lastname FROM #table(126)# WHERE #column(126, 18545)# = @loginname";

                    // Names come from a separate user table. With no match they stay empty
                    // strings, and with several matches the last row read wins.
                    using (var ds2 = pool.ExecuteQuery<DataSetRecordSet>(new Statement(selectSql, new Dictionary<string, object>
                    {
                        { "loginname", username }
                    }), true, false, 0))
                    {
                        using (var rd2 = ds2.CreateDataReader())
                        {
                            while (rd2.Read())
                            {
                                firstName = rd2["firstname"].ToString();
                                lastName = rd2["lastname"].ToString();
                            }
                        }
                    }

                    var insertSql = "INSERT INTO #table(2747)# (#column(2747, 5)#, #column(2747, 18545)#,#column(2747, 2938)#,#column(2747, 12)#,#column(2747, 23715)#, CRTIMESTAMP, TIMESTEMP, G) VALUES (@licenseid, @loginname, @firstname, @lastname, @source, @crtimestamp, @timestamp, newid())";

                    // The license id joins the login name with the enum name of the source, e.g.
                    // user1 and WebClient give user1_WebClient, while the source column holds the
                    // mapped text Web. Both timestamps are local time from two separate
                    // DateTime.Now calls, and the database fills the G column through newid().
                    pool.ExecuteNonQuery(new Statement(insertSql, new Dictionary<string, object>
                    {
                        { "licenseid", $"{username}_{source}" },
                        { "loginname", username },
                        { "firstname", firstName },
                        { "lastname", lastName },
                        { "source", SourceToDefCat(source) },
                        { "crtimestamp", DateTime.Now },
                        { "timestamp", DateTime.Now }
                    }), true, false, false, 0, 0);
                }
            }

            return LicenseLoginCheckResult.Success;
        }

        /// <summary>
        /// Maps a token source to the text stored in the source column. Any source not listed maps
        /// to an empty string, which then matches only rows stored with an empty source.
        /// </summary>
        static string SourceToDefCat(TokenSource source)
        {
            if (source == TokenSource.FatClient) return "Desktop";
            if (source == TokenSource.WebClient) return "Web";
            if (source == TokenSource.Mobile) return "Mobile";
            if (source == TokenSource.WebCustomPage) return "CustomPage";
            if (source == TokenSource.WebCompact) return "Compact Web";
            if (source == TokenSource.MobileCompact) return "Compact Mobile";
            return string.Empty;
        }

    }
}
