/*
 * Reads clients, users, roles and rights from the database through the pooled connection given to
 * the constructor, and turns the rows into User and Role objects. Most queries go straight to that
 * pool; several role reads use an IApiSession's SqlExecutionHandle instead when one is supplied.
 * Loaded users and roles are written into the shared UserPool and RolePool caches, keyed by
 * install id, and SearchRoleByName only asks RolePool, so it sees roles stored earlier by the
 * other role methods. Roles form nested-set trees (LFT/RGT inside a ROLETREE) whose root has a
 * Name equal to its tree, and their rights are filled in by the VfmFactory for the install id.
 * User queries match ACCTYPE against a list of terms and add cost center and department columns
 * only when those field definitions exist.
 */
namespace ZalneVio.Common.Util
{
    using ZalneVio.Common.Factory;
    using ZalneVio.Common.RightContext;
    using CyroTix.Db.Connectionlib.Pool;
    using CyroTix.Db.Connectionlib.RecordSet.DataSet;
    using CyroTix.Db.Connectionlib.SQL;
    using CyroTix.DefLib.Common.Enum;
    using CyroTix.Framework.Logging;
    using CyroTix.Framework.Session;
    using CyroTix.Server.DbLayer.Api.Lib.Util;
    using CyroTix.Server.Configuration.Lib.Util;
    using CyroTix.Toolkit.Session;
    using CyroTix.Toolkit.Util;
    using CyroTix.MultiLang;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using static CyroTix.MultiLang.LangHelper;

    public sealed class RightManagerUtil
    {
        /// <summary>
        /// Pooled database access for one install. Its InstallId keys the factory lookups and most
        /// cache entries; GetAllUsers takes its own installId argument for the UserPool key.
        /// </summary>
        private readonly DbConnectionPool _context;

        public static string[] ForbiddenUsers =
        {
            "SYSTEMHEARTBEAT",
            "SYSTEMDASHBOARD",
            "SYSTEMSAP",
            "SYSTEMNAVISION"
        };

        internal RightManagerUtil(DbConnectionPool context) { _context = context; }

        public Dictionary<int, string> GetMandators()
        {
            // Only active clients are returned: rows whose NONACTIVE is 0 or NULL.
            var sql = new Statement("SELECT CLIENTNAME, CLIENTID FROM T_Mandant WHERE (T_MANDANT.NONACTIVE = 0 OR T_MANDANT.NONACTIVE IS NULL)");

            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(sql, true))
            using (var reader = dataSet.CreateDataReader())
            {
                var result = new Dictionary<int, string>();

                while (reader.Read())
                    result.Add(Convert.ToInt32(reader["CLIENTID"]), reader["CLIENTNAME"].ToString());

                return result;
            }
        }

        public RoleList GetRoleListOfUser(string username, IApiSession apiSession=null, bool domainAuthentication=false)
        {
            // Both the factory and the user come from shared pools keyed by this instance's
            // install id; the factory then assembles the role list for that user, passing the
            // session and domain flag through.
            var vfmfactory = VfmFactoryPool.Instance.Get(_context.InstallId);

            var user = UserPool.Instance.Get(new UserKey(_context.InstallId, username));

            return vfmfactory.BuildUpRoleList(user, apiSession, domainAuthentication);
        }

        public List<User> GetAllUsers(string installId,string[] standardTerms, int limit = 0, Dictionary<string, string> filter = null,bool onlyCurrentClient = false)
        {
            var parameters = new Dictionary<string, object>();

            string acctypeClause = "";

            // Builds one OR group with a parameter per term. For terms ["A","B"] it yields
            // "(ACCTYPE = @pt0 OR ACCTYPE = @pt1 )" with pt0=A and pt1=B. The closing parenthesis
            // is added only on the last term, so at least one term is needed; an empty array
            // leaves the clause empty and nothing follows WHERE.
            for(int i= 0;i < standardTerms.Length;i++)
            {
                var attribute = "pt" + i;


                if (i == 0)
                {
                    acctypeClause = "(ACCTYPE = @" + attribute;
                }
                else
                {
                    acctypeClause = acctypeClause + " OR ACCTYPE = @" + attribute;
                }
                if(i == standardTerms.Length - 1)
                {
                    acctypeClause = acctypeClause + " )";
                }
                parameters.Add(attribute, standardTerms[i]);
            }

            string additionalFields = " ";
            var defDB = DefUtils.DefDb(126);
            var costCenter = defDB.FieldsFId(FKenns.Costcenter);
            var department = defDB.FieldsFId(FKenns.ExamObjDepartment);

            // additionalFields starts as a single space so that IsNullOrWhiteSpace later reports
            // "no extra columns". With both fields it becomes "X as COSTCENTER, Y as DEPARTMENT";
            // with only department the divider is still empty, so no stray comma appears.
            string divider = "";
            if(costCenter != null)
            {
                additionalFields = costCenter.ColumnName + " as COSTCENTER";
                divider = ", ";
            }
            if(department != null)
            {
                additionalFields = additionalFields + divider + department.ColumnName + " as DEPARTMENT";
            }

            var filterClause = string.Empty;
            // GenerateFilter appends its searchText_n parameters to the same dictionary as the pt
            // n terms; the different prefixes keep the names from colliding.
            if (filter != null) filterClause = GenerateFilter(filter, parameters);

            var res = new List<User>();

            // TOP is emitted only for a positive limit, and the comma after the extra columns only
            // when there are any. The filter clause is joined with AND, and onlyCurrentClient
            // restricts column M to the client id taken from the current thread's security token.
            var sql =
            $"SELECT {(limit>0? "TOP " + limit : "")} {additionalFields}{(string.IsNullOrWhiteSpace(additionalFields)?"":",")} G, USERID, ACCDOM, ACCTYPE, DEFWORLD, USERACC, USERLOCALE, F1, F2, LOGIN FROM T_OBJ26 WHERE {acctypeClause} {(!string.IsNullOrEmpty(filterClause) ? "AND " + filterClause : "")} {(onlyCurrentClient ? " AND M = " + SecurityToken.FromThread().MandantId:"")} ORDER BY USERID";

            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(new Statement(sql, parameters), true))
            using (var reader = dataSet.CreateDataReader())
            {
                while (reader.Read())
                {
                    var user = new User(reader["USERID"].ToString());
                    user.UserId = new Guid(reader["G"].ToString());
                    // A database NULL arrives as DBNull rather than null, and DBNull.ToString()
                    // returns an empty string, so NULL columns end up as empty strings here.
                    user.LastName = reader["F1"] != null ? reader["F1"].ToString() : "";
                    user.FirstName = reader["F2"] != null ? reader["F2"].ToString() : "";
                    user.DefPath = reader["DEFWORLD"] != null ? reader["DEFWORLD"].ToString() : "";
                    user.DomainUserName = reader["ACCDOM"] != null ? reader["ACCDOM"].ToString() : "";
                    user.LoginName = reader["LOGIN"] != null ? reader["LOGIN"].ToString() : "";
                    user.UserType = reader["ACCTYPE"] != null ? reader["ACCTYPE"].ToString() : "";
                    user.Locale = reader["USERLOCALE"] != null ? reader["USERLOCALE"].ToString() : null;

                    if(department != null)
                    {
                        user.Department = reader["DEPARTMENT"] != null ? reader["DEPARTMENT"].ToString() : null;
                    }

                    if (costCenter != null)
                    {
                        user.CostCenter = reader["COSTCENTER"] != null ? reader["COSTCENTER"].ToString() : null;
                    }
                    res.Add(user);

                    // Each loaded user replaces any cached entry under the installId argument, not
                    // under _context.InstallId.
                    UserPool.Instance[new UserKey(installId, user.Username)] = user;
                }
            }

            return res;
        }

        private static string GenerateFilter(Dictionary<string, string> filter, Dictionary<string, object> parameters)
        {
            var dbFile = DefUtils.DefDb(126);

            var result = "";

            bool firstElement = true;

            var ctr = 0;

            foreach (KeyValuePair<string, string> data in filter)
            {
                // The checks run in sequence and do not stop at a match, so the last matching
                // label decides the column; a missing field definition turns the column into null.
                var columnName = "LOGIN";

                if (data.Key == T("5601#Personal-ID"))
                {
                    columnName = dbFile.FieldsFId(FKenns.ObjCatId).ColumnName;
                }
                if (data.Key == T("3781#Domänenbenutzer"))
                {
                    columnName = "ACCDOM";
                }
                if (data.Key == T("4608#Vorname"))
                {
                    columnName = dbFile.FieldsFId(FKenns.PersonalVorname)?.ColumnName;
                }
                if (data.Key == T("4607#Familienname"))
                {
                    columnName = dbFile.FieldsFId(FKenns.ObjCatDescr)?.ColumnName;
                }
                if (data.Key == T("6144#Abteilung"))
                {
                    columnName = dbFile.FieldsFId(FKenns.ExamObjDepartment)?.ColumnName;
                }
                if (data.Key == T("6143#Kostenstelle"))
                {
                    columnName = dbFile.FieldsFId(FKenns.Costcenter)?.ColumnName;
                }

                // Entries with no column are dropped entirely: no AND is written and ctr is not
                // advanced, so parameter numbers stay consecutive.
                if (columnName != null)
                {
                    if(!firstElement)
                    {
                        result += " AND ";
                    }
                    var parameterName = $"searchText_{ctr}";
                    var filterString = data.Value;
                    // A value with a star at the start or end has every star turned into %; a star
                    // only in the middle is left as it is, e.g. "ab*c" stays "ab*c".
                    if (data.Value.StartsWith("*") || data.Value.EndsWith("*"))
                    {
                        filterString = data.Value.Replace('*', '%');
                    }

                    // Leading % gets another % on both sides, otherwise only a trailing % is
                    // added. Examples: "*abc" becomes "%%abc%", "abc*" becomes "abc%%", and "abc"
                    // becomes "abc%", a prefix match.
                    if (filterString.StartsWith("%"))
                        parameters.Add(parameterName, "%" + filterString + "%");
                    else
                        parameters.Add(parameterName, filterString + "%");

                    result += columnName + " like @" + parameterName;
                    firstElement = false;
                    ctr++;
                }
            }

            return result;
        }

        /// <summary>
        /// Looks up one user of the given account types by its G value, using the same ACCTYPE
        /// clause as GetAllUsers but without the cost center and department columns.
        /// </summary>
        public User GetUserFromGuid(string[] standardTerms, string userUniqueId = "")
        {
            var parameters = new Dictionary<string, object>();

            string acctypeClause = "";

            for (int i = 0; i < standardTerms.Length; i++)
            {
                var attribute = "pt" + i;


                if (i == 0)
                {
                    acctypeClause = "(ACCTYPE = @" + attribute;
                }
                else
                {
                    acctypeClause = acctypeClause + " OR ACCTYPE = @" + attribute;
                }
                if (i == standardTerms.Length - 1)
                {
                    acctypeClause = acctypeClause + " )";
                }
                parameters.Add(attribute, standardTerms[i]);
            }

            // The id is passed as given; with the default empty string the query is still sent
            // with an empty userguid parameter.
            parameters.Add("userguid", userUniqueId);

            var res = new List<User>();

            var sql =
            $"SELECT {"TOP 1"} G, USERID, ACCDOM, ACCTYPE, DEFWORLD, USERACC, USERLOCALE, F1, F2, LOGIN FROM T_OBJ26 WHERE {acctypeClause} {"AND G = @userguid"} ORDER BY USERID";

            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(new Statement(sql, parameters), true))
            using (var reader = dataSet.CreateDataReader())
            {
                while (reader.Read())
                {
                    var user = new User(reader["USERID"].ToString());
                    user.UserId = new Guid(reader["G"].ToString());
                    user.LastName = reader["F1"] != null ? reader["F1"].ToString() : "";
                    user.FirstName = reader["F2"] != null ? reader["F2"].ToString() : "";
                    user.DefPath = reader["DEFWORLD"] != null ? reader["DEFWORLD"].ToString() : "";
                    user.DomainUserName = reader["ACCDOM"] != null ? reader["ACCDOM"].ToString() : "";
                    user.LoginName = reader["LOGIN"] != null ? reader["LOGIN"].ToString() : "";
                    user.UserType = reader["ACCTYPE"] != null ? reader["ACCTYPE"].ToString() : "";
                    user.Locale = reader["USERLOCALE"] != null ? reader["USERLOCALE"].ToString() : null;
                    res.Add(user);

                    // Unlike GetAllUsers, the cache key uses this instance's install id.
                    UserPool.Instance[new UserKey(_context.InstallId, user.Username)] = user;
                }
            }

            // TOP 1 leaves at most one row, so the result is that user or null when nothing
            // matched.
            if (res.Count > 0)
                return res.FirstOrDefault();
            return null;
        }

        public List<Role> GetAllRoles(IApiSession apiSession = null)
        {
            LogWrapper.Write("Entering method GetAllRoles ", LogCategories.Debug);

            var result = new List<Role>();

            var treeRoles = new Dictionary<string, Dictionary<int, Role>>();

            // Nested-set query: lvl counts the roles in the same tree whose LFT..RGT range
            // contains this role, itself included, so a root has level 1 and its direct children
            // level 2. Ordering by tree then LFT returns each tree in pre-order, parents before
            // children.
            var sql = new Statement(
                "SELECT role1.G, role1.NAME, role1.ROLETREE, role1.LFT, role1.RGT, role1.PERS_FUNCTIONALGROUP, role1.ICON, role1.STARTDATE, role1.ENDDATE, role1.PWPOLICY, COUNT(role2.Name) AS lvl"
                + " FROM T_Role role1 INNER JOIN T_Role role2 "
                + " ON(role1.roletree = role2.roletree AND "
                + " role1.lft BETWEEN role2.lft AND role2.rgt) "
                + " GROUP BY role1.Name, role1.G, role1.lft, role1.rgt, role1.ICON, role1.STARTDATE, role1.ENDDATE, role1.PWPOLICY, role1.roletree, role1.PERS_FUNCTIONALGROUP order by role1.roletree, role1.lft, COUNT(role2.Name) ");

            // A session with an execution handle runs the query through that handle; otherwise the
            // pool runs it.
            using (var dataSet = (apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(sql, 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(sql, true)))
            using (var reader = dataSet.CreateDataReader())
            {
                while (reader.Read())
                {
                    var level = Convert.ToInt32(reader["lvl"]);

                    var roleToAdd = new Role
                    {
                        Name = reader["NAME"].ToString()
                    };

                    // Only level-1 roots are cached in RolePool; sub-roles are reachable only
                    // through their parent's SubRoleList.
                    if(level == 1)
                        RolePool.Instance[new RoleKey(_context.InstallId, reader["NAME"].ToString()) ] = roleToAdd;
                    roleToAdd.FillFromDataTableReader(reader);
                    // Global, table and field rights are built for every row, including rows
                    // skipped further down.
                    var vfmFactory = VfmFactoryPool.Instance.Get(_context.InstallId);

                    vfmFactory.BuildUpGlobalRight(roleToAdd, apiSession);
                    vfmFactory.BuildUpTableRight(roleToAdd, apiSession);
                    vfmFactory.BuildUpFieldRight(roleToAdd, apiSession);

                    if (level > 1)
                    {
                        Dictionary<int, Role> tree;

                        // A sub-role whose tree has no root seen yet is skipped and is not
                        // recorded as a possible parent.
                        if (!treeRoles.TryGetValue(roleToAdd.RoleTree, out tree))
                        {
                            continue;
                        }

                        // In pre-order the last role stored at level-1 is the current parent.
                        // Example: root A (1,6) with children B (2,3) and C (4,5) gives A at level
                        // 1, then B and C both find tree[1] = A.
                        var parentRole = tree[level - 1];

                        (parentRole.SubRoleList as RoleList)?.AddRole(roleToAdd);
                        roleToAdd.ParentRoleId = parentRole.RoleId;
                    }
                    else
                    {
                        result.Add(roleToAdd);
                    }

                    if (!treeRoles.TryGetValue(roleToAdd.RoleTree, out var tree2))
                    {
                        tree2 = new Dictionary<int, Role>();

                        treeRoles.Add(roleToAdd.RoleTree, tree2);
                    }
                    // Overwrites the previous role at this level, so the slot always holds the
                    // most recent role on the current path.
                    tree2[level] = roleToAdd;
                }
            }

            return result;
        }

        public List<Role> GetRemainingRoleListOfUser(User user, IApiSession apiSession = null, bool onlyCurrentClient = false)
        {
            // Returns root roles (Name equal to ROLETREE) whose name does not lie inside any tree
            // range of a role assigned to the user. With onlyCurrentClient it also needs a
            // T_MANDANT_USER mapping to the current client and excludes 'supervisor'; the GROUP BY
            // collapses duplicate rows that the mapping join can produce.
            var sql = onlyCurrentClient ? "SELECT role1.Name, role1.G, role1.ROLETREE, role1.LFT, role1.RGT, role1.PERS_FUNCTIONALGROUP, role1.ICON, role1.STARTDATE, role1.ENDDATE, role1.PWPOLICY FROM T_Role role1 INNER JOIN T_MANDANT_USER ON T_MANDANT_USER.Role = role1.Name " +
                "WHERE role1.Name not in " +
                "(select r1.Name" +
                " FROM (T_UserRole INNER JOIN T_Role r2 ON T_UserRole.RoleID = r2.G) " +
                " INNER JOIN T_Role r1 on(r1.roletree = r2.roletree AND  " +
                " r1.lft BETWEEN r2.lft AND r2.rgt) " +
                " where T_UserRole.UserID = @userid) and " +
                "role1.Name = role1.roletree and T_MANDANT_USER.CLIENTID = @clientid and role1.Name != 'supervisor'" +
                " GROUP BY role1.Name, role1.G, role1.roletree, role1.LFT, role1.RGT, role1.PERS_FUNCTIONALGROUP, role1.ICON, role1.STARTDATE, role1.ENDDATE, role1.PWPOLICY order by COUNT(role1.Name) "
                :
                "SELECT role1.Name, role1.G, role1.ROLETREE, role1.LFT, role1.RGT, role1.PERS_FUNCTIONALGROUP, role1.ICON, role1.STARTDATE, role1.ENDDATE, role1.PWPOLICY FROM T_Role role1 WHERE role1.Name not in " +
                "(select r1.Name" +
                " FROM (T_UserRole INNER JOIN T_Role r2 ON T_UserRole.RoleID = r2.G) " +
                " INNER JOIN T_Role r1 on(r1.roletree = r2.roletree AND  " +
                " r1.lft BETWEEN r2.lft AND r2.rgt) " +
                " where T_UserRole.UserID = @userid) and " +
                "role1.Name = role1.roletree" +
                " GROUP BY role1.Name, role1.G, role1.roletree, role1.LFT, role1.RGT, role1.PERS_FUNCTIONALGROUP, role1.ICON, role1.STARTDATE, role1.ENDDATE, role1.PWPOLICY order by COUNT(role1.Name) ";
            // userid is the user's G; clientid is added only for the client-restricted query,
            // which is the only one that references it.
            var sqlParams = new Dictionary<string, object>{ { "userid" , user.UserId } };

            if(onlyCurrentClient)
            {
                sqlParams.Add("clientid", SecurityToken.FromThread().MandantId);
            }

            var usesExecutionHandle = apiSession?.SqlExecutionHandle != null;

            using (var dataSet = (!usesExecutionHandle ? _context.ExecuteQuery<DataSetRecordSet>(new Statement(sql, sqlParams), true) : apiSession.SqlExecutionHandle.ExecuteQuery(new Statement(sql, sqlParams), 0, 0)))
            using (var reader = dataSet.CreateDataReader())
            {
                var res = new List<Role>();

                while (reader.Read())
                {
                    var role = new Role
                    {
                        Name = reader["NAME"].ToString()
                    };
                    // The role is cached before FillFromDataTableReader runs, so the cached object
                    // and the returned one are the same instance.
                    RolePool.Instance[new RoleKey(_context.InstallId, reader["NAME"].ToString())] = role;
                    role.FillFromDataTableReader(reader);
                    res.Add(role);
                }

                return res;
            }
        }

        public List<Guid> GetUsersWithGlobalRight(GlobalRights globalRight)
        {
            List<Guid> result = new List<Guid>();
            Dictionary<Guid, string> globalAdmins = new Dictionary<Guid, string>();
            // Reads the global-right rows attached to root roles only.
            using (var dataSet = this._context.ExecuteQuery<DataSetRecordSet>(new Statement("select T_Role.G, T_Role.Name, T_GlobalRight.GlobalRight from T_GlobalRight inner join T_GlobalRightRole on T_GlobalRight.G = T_GLOBALRIGHTROLE.RIGHTID inner join T_Role on T_GlobalRightRole.ROLE = T_Role.NAME where T_Role.Name = T_Role.ROLETREE "), false))
            {
                using (DataTableReader reader = dataSet.CreateDataReader())
                {
                    while (reader.Read())
                    {
                        // The GlobalRight column holds an encoded bit set; a role qualifies if its
                        // decoded values contain the requested right or the value 1.
                        if (BitEncoder.DecodeBits(reader["GlobalRight"].ToString()).Contains((int)globalRight) || BitEncoder.DecodeBits(reader["GlobalRight"].ToString()).Contains(1))
                        {
                            // Keying by role G keeps each qualifying role once even if it has
                            // several matching right rows.
                            globalAdmins[(Guid)reader["G"]] = reader["Name"].ToString();
                        }
                    }
                }
            }

            foreach (var role in globalAdmins)
            {
                // implicitMappings looks the role up by name and collects the users assigned to
                // the root of its tree.
                List<User> roleUsers = this.GetUserListOfRole(role.Key, role.Value, implicitMappings: true);
                // The Where is evaluated against result while it grows, so an id already
                // collected, from this or an earlier role, is not added again.
                result.AddRange(roleUsers.Select(u => u.UserId).Where((Guid u) => !result.Contains(u)));
            }
            return result;
        }

        public List<User> GetUserListOfRole(Guid roleGuid,string roleName, bool implicitMappings = false)
        {
            // Same optional column list as GetAllUsers: a blank value means no cost center or
            // department column is selected.
            var selectFields = " ";
            var defDb = DefUtils.DefDb(126);
            var costCenter = defDb.FieldsFId(FKenns.Costcenter);
            var department = defDb.FieldsFId(FKenns.ExamObjDepartment);
            var divider = "";
            if (costCenter != null)
            {
                selectFields = costCenter.ColumnName + " as COSTCENTER";
                divider = ", ";
            }

            if (department != null)
            {
                selectFields = selectFields + divider + department.ColumnName + " as DEPARTMENT";
            }

            // The ACCTYPE terms come from the general personal term definition of the first access
            // manager entry, rather than from the caller.
            var globalModel = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Personal");
            var stdTerms = globalModel.AllValues.ToArray();

            var parameters = new Dictionary<string, object>();

            string acctypeClause = "";

            for (int i = 0; i < stdTerms.Length; i++)
            {
                var attribute = "pt" + i;


                if (i == 0)
                {
                    acctypeClause = "(ACCTYPE = @" + attribute;
                }
                else
                {
                    acctypeClause = acctypeClause + " OR ACCTYPE = @" + attribute;
                }
                if (i == stdTerms.Length - 1)
                {
                    acctypeClause = acctypeClause + " )";
                }
                parameters.Add(attribute, stdTerms[i]);
            }

            string sqlString = "SELECT T_OBJ26.G, T_OBJ26.USERID, T_OBJ26." + DefUtils.DefDb(126).FieldsFId(FKenns.ObjCatDescr).ColumnName +", ACCDOM, ACCTYPE, DEFWORLD, USERACC, USERLOCALE, F1, F2, LOGIN " + (String.IsNullOrWhiteSpace(selectFields) ? "" : ", " + selectFields) + " ";

            // Implicit: r1 is the role named @rolename and r2 the root of its tree; users assigned
            // to that root are returned. Direct: users whose T_UserRole row points at @roleid.
            if (implicitMappings)
            {
                sqlString = sqlString + " from T_Role r1 inner join T_Role r2 on r1.ROLETREE = r2.NAME " +
                    " inner join T_USERROLE on r2.G = T_USERROLE.ROLEID " +
                    " inner join T_OBJ26 on T_USERROLE.USERID = T_OBJ26.G " +
                    " where r1.NAME = @rolename and r2.name = r2.roletree ";
            }
            else
            {
                sqlString = sqlString + "FROM T_UserRole INNER JOIN T_OBJ26 ON T_UserRole.UserID = T_OBJ26.G " +
                    "where T_UserRole.RoleID = @roleid ";
            }

            sqlString = sqlString +
                " AND " + acctypeClause;

            // Both parameters are always added; each query form references only one of them.
            parameters.Add("roleid", roleGuid);
            parameters.Add("rolename", roleName);

            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(new Statement(sqlString, parameters), true))
            using (var reader = dataSet.CreateDataReader())
            {
                var res = new List<User>();

                while (reader.Read())
                {
                        var user = new User(reader["USERID"].ToString());
                    user.UserId = new Guid(reader["G"].ToString());
                    user.LastName = reader["F1"] != null ? reader["F1"].ToString() : "";
                    user.FirstName = reader["F2"] != null ? reader["F2"].ToString() : "";
                    user.DefPath = reader["DEFWORLD"] != null ? reader["DEFWORLD"].ToString() : "";
                    user.DomainUserName = reader["ACCDOM"] != null ? reader["ACCDOM"].ToString() : "";
                    user.LoginName = reader["LOGIN"] != null ? reader["LOGIN"].ToString() : "";
                    user.UserType = reader["ACCTYPE"] != null ? reader["ACCTYPE"].ToString() : "";
                    user.Locale = reader["USERLOCALE"] != null ? reader["USERLOCALE"].ToString() : null;

                    if (department != null)
                    {
                        user.Department = reader["DEPARTMENT"] != null ? reader["DEPARTMENT"].ToString() : null;
                    }

                    if (costCenter != null)
                    {
                        user.CostCenter = reader["COSTCENTER"] != null ? reader["COSTCENTER"].ToString() : null;
                    }

                    res.Add(user);
                }

                return res;
            }
        }

        /// <summary>
        /// Returns root roles (from GetAllRoles, with sub-roles loaded) that are neither the given
        /// role nor related to it by nesting in either direction, excluding supervisor in any
        /// letter case.
        /// </summary>
        internal List<Role> GetRemainingRoleList(Role role, IApiSession apiSession = null)
        {
            var result = new List<Role>();
            var remainingRoles = GetAllRoles(apiSession);

            foreach (var r in remainingRoles)
            {
                // SearchSubRoles is false when r lies below role; SearchParentRoles runs only if
                // that passed and is false when role lies below r.
                var checkValid = (r.Name != role.Name && SearchSubRoles(r, role));

                if(checkValid)
                {
                    checkValid = SearchParentRoles(r, role);
                }

                if (checkValid && r.Name.ToLower() != "supervisor")
                {
                    result.Add(r);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false if role.Name appears anywhere below roleToCheck, searching depth first.
        /// </summary>
        static bool SearchParentRoles(Role roleToCheck, Role role)
        {
            var result = true;

            foreach (Role subrole in roleToCheck.SubRoleList)
            {
                if (subrole.Name == role.Name)
                {
                    result = false;
                    break;
                }

                // The search stops at the first false from any depth; an empty SubRoleList leaves
                // the result true.
                result = SearchParentRoles(subrole, role);

                if (!result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false if roleToCheck.Name appears anywhere below role, searching depth first;
        /// true when role has no sub-roles.
        /// </summary>
        static bool SearchSubRoles(Role roleToCheck, Role role)
        {
            var result = true;

            foreach (Role subrole in role.SubRoleList)
            {
                if (subrole.Name == roleToCheck.Name)
                {
                    result = false;
                    break;
                }

                result = SearchSubRoles(roleToCheck, subrole);

                if (!result)
                {
                    break;
                }
            }
            return result;
        }

        public List<RightAdapter> GetAllRightsOfUser(User user, IApiSession apiSession = null)
        {
            var result = new List<RightAdapter>();

            var vfmFactory = VfmFactoryPool.Instance.Get(_context.InstallId);

            // The user's role list is rebuilt first, replacing whatever user.Roles held, so the
            // right checks below use the current roles.
            user.Roles = vfmFactory.BuildUpRoleList(user, apiSession);

            foreach (var def in DefUtils.DbWorld().Tables)
            {
                var tableNo = def.Key;

                // ORs together every non-zero TableRights flag the user holds on the table; for
                // example Read and Write held give Read|Write. Tables where the result is 0 get no
                // entry.
                var tblRights = Enum.GetValues(typeof(TableRights)).Cast<TableRights>().Where(tblRight => user.TableRight(tblRight, tableNo, _context.InstallId, apiSession) && tblRight != 0)
                    .Aggregate(default(TableRights), (current, tblRight) => current | tblRight);

                if (tblRights != 0)
                {
                    var tableRight = new TableRight(tableNo, tblRights);

                    result.Add(tableRight);
                }
            }

            var globalRights = new List<int>();

            var allTypes = (GlobalRights[])Enum.GetValues(typeof(GlobalRights));

            // Starts at index 1, so the first value in Enum.GetValues order (sorted by value) is
            // never checked, and it records the index i of each held right rather than the enum
            // value.
            for (var i = 1; i < allTypes.Length; i++)
            {
                if (user.GlobalRight(allTypes[i], _context.InstallId, apiSession))
                {
                    globalRights.Add(i);
                }
            }

            // A GlobalRight entry is always appended last, even when its list is empty.
            var globalRight = new GlobalRight(globalRights);

            result.Add(globalRight);

            return result;
        }

        public Role SearchRoleById(Guid roleId,bool loadSubRoles = false)
        {
            var parameters = new Dictionary<string, object>{ { "roleid", roleId } };

            // Rows are read to the end, so if several matched, the last one is the role returned.
            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(new Statement("select * from T_Role where G = @roleid", parameters), true))
            using (var reader = dataSet.CreateDataReader())
            {
                Role res = null;
                while (reader.Read())
                {
                    res = new Role
                    {
                        Name = reader["NAME"].ToString()
                    };
                    RolePool.Instance[new RoleKey(_context.InstallId, reader["NAME"].ToString())] = res;
                    res.FillFromDataTableReader(reader);
                }

                // No row means null, and nothing is built through the factory.
                if (res == null)
                    return null;

                var vfmFactory = VfmFactoryPool.Instance.Get(_context.InstallId);

                vfmFactory.BuildUpGlobalRight(res, null);
                vfmFactory.BuildUpTableRight(res, null);
                vfmFactory.BuildUpFieldRight(res, null);

                // Rights are always built with a null session; sub-roles are loaded only when
                // requested.
                if (loadSubRoles == false)
                    return res;

                vfmFactory.BuildUpSubRoles(res , null);

                return res;
            }
        }

        public Role SearchRoleByName(string roleName)
        {
            // Only the cache is asked; no query is run here.
            var result = RolePool.Instance.Get(new RoleKey(_context.InstallId, roleName));

            return result ;
        }

        public bool CheckMandatorMapping(string mandator, Role role, IApiSession apiSession=null)
        {
            // The name check ignores case, and such a role passes without any database access.
            if(role.Name.ToLower() == "supervisor")
            {
                return true;
            }
            // A role with a global right list containing the value 1 also passes without a client
            // check.
            if(role.Rights.OfType<GlobalRight>().Any(gblRight => gblRight.GblRightList.Any(t=>t==1)))
            {
                return true;
            }

            // If no client has that name mandatorId stays 0 and the mapping query runs with 0; if
            // several match, the last row wins.
            int mandatorId = 0;
            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(
                new Statement(
                    "SELECT CLIENTID FROM T_MANDANT WHERE T_MANDANT.CLIENTNAME = @mandator"
                    , new Dictionary<string, object>()
                    {
                        {"mandator" , mandator }
                    })
                , true))
            using (var reader = dataSet.CreateDataReader())
            {
                while (reader.Read())
                {
                    mandatorId = Convert.ToInt32(reader["CLIENTID"]);
                }
            }

            var parameters = new Dictionary<string, object>
            {
                {"role" , role.Name },
                {"mandator" , mandatorId }
            };
            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(new Statement("select G from T_Mandant_User where ROLE = @role and CLIENTID = @mandator", parameters), true))
            using (var reader = dataSet.CreateDataReader())
            {
                // Any mapping row of this role to the client counts as a match.
                return reader.HasRows;
            }
        }

        public bool UserExist(string username)
        {
            // LIKE means % and _ in the name act as wildcards; UserExist tests USERID and
            // LoginExist tests LOGIN.
            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G FROM T_OBJ26 WHERE USERID LIKE @userid", new Dictionary<string, object>{["userid"] = username }), false))
            using (var reader = dataSet.CreateDataReader())
            {
                return reader.HasRows;
            }
        }

        public bool LoginExist(string username)
        {
            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G FROM T_OBJ26 WHERE LOGIN LIKE @userid", new Dictionary<string, object> { ["userid"] = username }), false))
            using (var reader = dataSet.CreateDataReader())
            {
                return reader.HasRows;
            }
        }

        public bool RoleExist(string rolename, IApiSession apiSession = null)
        {
            var usesExecutionHandle = apiSession?.SqlExecutionHandle != null;

            var parameters = new Dictionary<string, object> { ["role"] = rolename };
            // An exact name match against any role, root or nested, counts as existing.
            using (var dataSet = (!usesExecutionHandle ? _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT Name FROM T_Role WHERE Name = @role", parameters), true) : apiSession.SqlExecutionHandle.ExecuteQuery(new Statement("SELECT Name FROM T_Role WHERE Name = @role", parameters), 0, 0)))
            using (var reader = dataSet.CreateDataReader())
            {
                return reader.HasRows;
            }
        }

        public Guid GetRoleId(string roleName)
        {
            var parameters = new Dictionary<string, object> { ["role"] = roleName };

            // Only a root role (Name equal to RoleTree) matches; Guid.Empty is returned when none
            // does, and the last row wins if several do.
            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G FROM T_Role WHERE Name = @role AND RoleTree = @role", parameters), true))
            using (var reader = dataSet.CreateDataReader())
            {
                var id = Guid.Empty;

                while (reader.Read())
                {
                    id = new Guid(reader["G"].ToString());
                }

                return id;
            }
        }

        /// <summary>
        /// Returns true if any row's F3 reads "1" and false otherwise, including when the table is
        /// empty; null is never returned.
        /// </summary>
        internal bool? ReadMasterInit()
        {
            using (var dataSet = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT F3 FROM T_MASTERINIT"), true))
            using (var reader = dataSet.CreateDataReader())
            {
                var val = false;

                while (reader.Read())
                {
                    if(reader["F3"].ToString() == "1")
                    {
                        val = true;
                    }
                }

                return val;
            }
        }
    }
}
