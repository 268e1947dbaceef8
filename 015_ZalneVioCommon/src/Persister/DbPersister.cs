/*
 * Stores roles, users, rights, client mappings and row restrictions in relational tables through
 * parameterized statements. Roles are nested-set rows in T_Role: the RoleTree value names a tree
 * and lft/rgt give a node's place in it, so every insert or delete also shifts the bounds of the
 * other nodes in that tree. Rights and restrictions are linked to roles by role name rather than
 * by role Guid. Most writes go through the API session's SqlExecutionHandle when there is one, and
 * through the pooled connection in _context otherwise. PersistRole recurses through sub roles, so
 * one call writes a whole role hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using hr = ZalneVio.Common.RightContext;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Restricts.Restriction;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.Install;
using CyroTix.Server.Configuration.Lib.Terms;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using textl = CyroTix.MultiLang;
using System.Globalization;
using ZalneVio.Common.Factory;
using ZalneVio.Common.Util;

using CyroTix.Restricts;

namespace ZalneVio.Common.Persister
{
  /// <summary> Represents the DB Persister or DB Provider</summary>
  public sealed class DbPersister
  {
    #region Members

    /// <summary>
    /// Connection pool used for every statement that does not go through an API session's
    /// SqlExecutionHandle. The nested-set helpers also open their explicit transactions on it. It
    /// is set once in the constructor and never replaced.
    /// </summary>
    private readonly DbConnectionPool _context;

    #endregion Members

    #region Constructor

    /// <summary> Initializes a new instance of the <see cref="DbPersister"/> class.</summary>
    /// <param name="context">The context.</param>
    internal DbPersister(DbConnectionPool context)
    {
      // The pool is stored as given, without a null check, so a null pool only fails when a method
      // first falls back to it.
      _context = context;
    }

    #endregion Constructor

    #region Methods

    #region Public Methods

    /// <summary> Persists the role.</summary>
    /// <param name="role">The role.</param>
    /// <param name="apiSession">The API session</param>
    public void PersistRole(Role role, IApiSession apiSession)
    {
      // insert role
      SaveRole(role, apiSession);

      // Rights are written after SaveRole, so the role row and its Guid exist first. All three
      // kinds are stored against role.Name, so a role that appears in several trees shares one set
      // of right links.
      PersistTableRight(role, apiSession);

      PersistGlobalRight(role, apiSession);

      PersistFieldRight(role, apiSession);

      // Sub roles come last because they need role.RoleId, which SaveRole may just have assigned.
      // The as-cast yields null when SubRoleList is not a RoleList, and the foreach in
      // PersistSubRoles would then throw. Each sub role goes through PersistRole again, so the
      // whole hierarchy is written depth first.
      PersistSubRoles(role.SubRoleList as RoleList, role.RoleId, apiSession);
    }

    /// <summary>
    /// Saves the role: updates an existing role or inserts a new one.
    /// </summary>
    /// <param name="role">The role.</param>
    /// <param name="apiSession">The API session</param>
    private void SaveRole(Role role, IApiSession apiSession)
    {
      // A non-empty RoleId means the row may already exist, so it is looked up by Guid and updated
      // in place. An empty Guid skips to the NewRole call at the end, which matches on name and
      // tree instead.
      if (role.RoleId != Guid.Empty)
      {
        Statement stmt = new Statement("SELECT G, lft, rgt FROM T_Role WHERE G = @G",
          new Dictionary<string, object>() { { "G", role.RoleId } });

        // This test recurs throughout the class. A session with an SqlExecutionHandle runs every
        // statement through that handle, and anything else falls back to the pooled _context. The
        // null-conditional sends a null apiSession to the pool.
        bool isApiCall = apiSession?.SqlExecutionHandle != null;

        // Results are read through a System.Data.DataTableReader over an in-memory table. Running
        // the UPDATE below while the loop is still reading therefore does not disturb the loop.
        using (DataSetRecordSet dr = isApiCall ? apiSession.SqlExecutionHandle.ExecuteQuery(stmt, 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(stmt, true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            while (reader.Read())
            {
              // An existing row takes Name and RoleTree from the object, so this path can rename a
              // role or move it to another tree identifier, but only for this single row.
              stmt = new Statement("UPDATE T_Role SET Name = @rolename, RoleTree = @roletree WHERE G = @G",
                new Dictionary<string, object>() { { "G", role.RoleId }, { "rolename", role.Name }, { "roletree", role.RoleTree } });

              if (isApiCall)
              {
                apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
              }
              else
              {
                _context.ExecuteNonQuery(stmt, true, false, false, 0, 0);
              }

              // The stored nested-set bounds are copied back into the object. Sub roles persisted
              // afterwards then see the node's real position in the table, not whatever the caller
              // held.
              role.RoleLft = Convert.ToInt32(reader["lft"]);
              role.RoleRgt = Convert.ToInt32(reader["rgt"]);
            }

            // HasRows is checked after the read loop. For a DataTableReader it still reports
            // whether the table had any row, so a Guid with no T_Role row falls through to
            // NewRole.
            if (!reader.HasRows)
            {
              NewRole(role, apiSession);
            }

            // Returning here keeps the trailing NewRole call for the empty-Guid case only. Without
            // it, an existing role would also go through the insert path.
            return;
          }
        }
      }

      NewRole(role, apiSession);
    }

    /// <summary>
    /// Adds the existing sub role to role.
    /// </summary>
    /// <param name="role">The role.</param>
    public void AddExistingSubRoleToRole(Role role)
    {
      // Runs on the pool only, never through an API session. The role first inherits its parent's
      // RoleTree, so the name check below looks inside the parent's tree.
      SetRoleTree(role, null);

      using (DataSetRecordSet dr = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G from T_Role WHERE Name = @rolename and RoleTree = @roletree",
        new Dictionary<string, object>() { { "rolename", role.Name }, { "roletree", role.RoleTree } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            // If the name already exists in that tree, its Guid is adopted and the method writes
            // nothing. With several matches, the last row read wins.
            role.RoleId = new Guid(reader["G"].ToString());
          }

          if (reader.HasRows)
          {
            return;
          }

          // For a new node the bounds become parent lft + 1 and + 2, which makes it the parent's
          // first child. Example: a parent at lft 4 gives the new node lft 5 and rgt 6.
          SetLftRgtValue(role, null);

          // Shifts the tree, inserts the row under a fresh Guid and rebinds the in-memory sub
          // roles to that Guid. DuplicateSubRoles then writes those sub roles as new rows beneath
          // it.
          UpdateNestedSetAndRole(role, null);

          DuplicateSubRoles(role.SubRoleList, role.RoleId, null);

          // update alle außenstehenden nodes mit dem roletree SS mit den dem roletree mit lft und rgt
          if (role.ParentRoleId == Guid.Empty)
          {
            // A role without a parent is the root of its own tree, so no parent occurrence exists
            // in other trees to copy it into.
            return;
          }

          // zuerst muss der Name des Parent Nodes geholt werden, um den richtigen Roletree zu erhalten
          string roleTree = string.Empty;

          // Reads the parent's Name. If no row matches, roleTree keeps its initial value and is
          // compared as such below.
          using (DataSetRecordSet ds = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT Name FROM T_Role WHERE G = @G",
            new Dictionary<string, object>() { { "G", role.ParentRoleId } }), true, false, 0))
          {
            using (System.Data.DataTableReader nameReader = ds.CreateDataReader())
            {
              while (nameReader.Read())
              {
                roleTree = nameReader["Name"].ToString();
              }
            }
          }

          // The copy into other trees only happens when the parent is its tree's root, which shows
          // as Name equal to RoleTree. Example: adding a sub role under root A in tree A
          // continues; adding it under a deeper node B in tree A stops here.
          if (roleTree != role.RoleTree)
          {
            return;
          }

          // Finds every row named like this tree's root but stored in another tree, that is, each
          // place where the whole tree is embedded as a sub role elsewhere. The new node is then
          // inserted under each of those occurrences as well.
          using (DataSetRecordSet ds = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G, RoleTree FROM T_Role WHERE Name = @roletree AND RoleTree <> @roletree",
            new Dictionary<string, object>() { { "roletree", role.RoleTree } }), true, false, 0))
          {

            using (System.Data.DataTableReader treeReader = ds.CreateDataReader())
            {
              while (treeReader.Read())
              {
                // hier all Nodes ermitteln die den RoleTree als Namen haben aber selber nicht mit dem RoleTree beginnen
                Role outerNode = role;
                // Role is a reference type (the foreach loops assign to its members), so outerNode
                // is the same object as role. Each iteration overwrites its parent, tree, bounds
                // and Guid, and afterwards the object describes the last copy written.
                outerNode.ParentRoleId = new Guid(treeReader["G"].ToString());
                outerNode.RoleTree = treeReader["RoleTree"].ToString();
                // ParentRoleId now points at the outer occurrence and RoleTree at its tree, so the
                // bounds are recomputed there. UpdateNestedSetAndRole then inserts the role again
                // under a new Guid.
                SetLftRgtValue(outerNode, null);

                UpdateNestedSetAndRole(outerNode, null);

                // UpdateNestedSetAndRole has just rebound the sub role list to the Guid of this
                // copy, so the children are duplicated under it.
                DuplicateSubRoles(outerNode.SubRoleList, outerNode.RoleId, null);
              }
            }
          }
        }
      }
    }

    /// <summary> Persists a user.</summary>
    /// <param name="user">The user.</param>
    /// <param name="pw">The pw.</param>
    /// <param name="restrictionOptions">The options.</param>
    /// <param name="userId">Current userName</param>
    public void PersistUser(User user, string pw, string installId, int mandantId, RestrictionSet restrictionOptions, string userId, IApiSession apiSession)
    {
      // Users are matched on the USERID column, which holds the username, not on a Guid. The Guid
      // is then read back from G.
      var selectStmt = new Statement("SELECT G FROM T_OBJ26 WHERE USERID = @userid", new Dictionary<string, object> { { "userid", user.Username } });

      using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(selectStmt, 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(selectStmt, true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          // An existing user is updated in place and keeps its Guid, with user.UserId set from the
          // row. Otherwise InsertNewUser creates a row under a fresh Guid.
          if (reader.HasRows) // user exists
          {
            while (reader.Read())
            {
              user.UserId = new Guid(reader["G"].ToString());

              // update old user
              if (apiSession?.SqlExecutionHandle != null)
              {
                apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement("UPDATE T_OBJ26 SET PASSWD = @pw, DEFWORLD = @def, ACCTYPE = @acctype, ACCDOM = @accdom, USERLOCALE = @locale WHERE USERID = @userid",
                  new Dictionary<string, object>
                  {
                    { "userid", user.Username },
                    { "pw", pw },
                    { "def", user.DefPath },
                    { "acctype", user.UserType },
                    { "accdom", user.DomainUserName },
                    { "login", user.LoginName },
                    { "locale", user.Locale },
                  }), 0, 0);
                // continue skips the pool update below, so each matching row is written through
                // exactly one path.
                continue;
              }
              _context.ExecuteNonQuery(new Statement("UPDATE T_OBJ26 SET PASSWD = @pw, DEFWORLD = @def, ACCTYPE = @acctype, ACCDOM = @accdom, USERLOCALE = @locale WHERE USERID = @userid",
                new Dictionary<string, object>
                {
                  { "userid", user.Username },
                  { "pw", pw },
                  { "def", user.DefPath },
                  { "acctype", user.UserType },
                  { "accdom", user.DomainUserName },
                  { "login", user.LoginName },
                  { "locale", user.Locale },
                }), true, false, false, 0, 0);
            }
          }
          else // insert new user
          {
            InsertNewUser(user, pw, installId, mandantId, restrictionOptions, userId, apiSession);
          }
          // The global state table cache is cleared after both the update and the insert path.
          StateTableManager.Instance().ClearGlobalStateTableCache();
        }
      }
    }

    /// <summary> Adds the standard role to a user.</summary>
    /// <param name="userid">user guid</param>
    public void AddStandardRole(string installId, Guid userid, IApiSession apiSession)
    {
      // The standard role's Guid comes from the rights API for this install id. The link below is
      // created only when the user does not already have it, so repeated calls leave one link.
      Guid roleid = CallableFactory.Call<hr.IRightsApiExtended>().GetStandardRoleGuid(installId);

      var stmt = new Statement(
        "SELECT USERID FROM T_UserRole WHERE USERID = @userid and ROLEID = @roleid",
        new Dictionary<string, object> { { "userid", userid }, { "roleid", roleid } });

      using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(stmt, 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(stmt, true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          if (reader.HasRows)
          {
            return;
          }
          else
          {
            // newid() lets the database generate the link row's own key; only the user and role
            // Guids are passed in.
            stmt = new Statement("INSERT INTO T_USERROLE (G, UserID, RoleID) VALUES (newid(), @userid, @roleid)",
              new Dictionary<string, object> { { "userid", userid }, { "roleid", roleid } });

            if (apiSession?.SqlExecutionHandle == null)
            {
              _context.ExecuteNonQuery(stmt, true, false, false, 0, 0);
            }
            else
            {
              apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
            }
          }
        }
      }
    }

    /// <summary>
    /// Automatically adds an user's role to the database
    /// </summary>
    /// <param name="userId">user id</param>
    /// <param name="username">user name</param>
    public void AddUserRole(Guid userId, string username)
    {
      // Pool only. Looks for a role named after the user. A role created here is a single-node
      // tree with Name and RoleTree both equal to the username and bounds 1 and 2.
      using (DataSetRecordSet dr = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G FROM T_ROLE WHERE Name = @username",
        new Dictionary<string, object>() { { "username", username } }), true, false, 0))
      {
        // This fresh Guid is used only when no role exists. Otherwise it is replaced by the stored
        // G, and the last row read wins if several roles share the name.
        Guid roleId = Guid.NewGuid();

        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          if (reader.HasRows)
          {
            while (reader.Read())
            {
              roleId = new Guid(reader["G"].ToString());
            }
          }
          else
          {
            _context.ExecuteNonQuery(new Statement("INSERT INTO T_ROLE (G, NAME,  ROLETREE, LFT, RGT) VALUES (@roleid, @username, @username, 1, 2)",
              new Dictionary<string, object>() { { "roleid", roleId }, { "username", username } }), true, false, false, 0, 0);
          }

          using (DataSetRecordSet drUserRole = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT USERID FROM T_UserRole WHERE USERID = @userid and ROLEID = @roleid",
            new Dictionary<string, object>() { { "userid", userId }, { "roleid", roleId } }), true, false, 0))
          {
            using (System.Data.DataTableReader reader2 = drUserRole.CreateDataReader())
            {
              // The user-role link is added only if it is missing, so calling this twice still
              // leaves a single link.
              if (!reader2.HasRows)
              {
                _context.ExecuteNonQuery(new Statement("INSERT INTO T_USERROLE (G, UserID, RoleID) VALUES (newid(), @userid, @roleid)",
                  new Dictionary<string, object>() { { "userid", userId }, { "roleid", roleId } }), true, false, false, 0, 0);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Saves the role new.
    /// </summary>
    /// <param name="role">The role.</param>
    /// <param name="apiSession">The API session</param>
    private void NewRole(Role role, IApiSession apiSession)
    {
      bool insertRole = false;

      // The tree must be known before the name check, because the lookup below matches a role name
      // only within one RoleTree.
      SetRoleTree(role, apiSession);

      // An existing row with the same name in the same tree is reused: its Guid is copied into the
      // role and nothing is inserted.
      using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(new Statement("SELECT G from T_Role WHERE Name = @role and RoleTree = @roletree",
          new Dictionary<string, object>() { { "role", role.Name }, { "roletree", role.RoleTree } }), 0, 0) :
          _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G from T_Role WHERE Name = @role and RoleTree = @roletree",
            new Dictionary<string, object>() { { "role", role.Name }, { "roletree", role.RoleTree } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            role.RoleId = new Guid(reader["G"].ToString());
          }

          if (!reader.HasRows)
          {
            insertRole = true;
          }
        }
      }

      if (!insertRole)
      {
        return;
      }

      // Reached only for a new row. The bounds are taken from the parent (first-child position);
      // InsertNewRole then turns zero bounds of a parentless root into 1 and 2.
      SetLftRgtValue(role, apiSession);

      InsertNewRole(role, apiSession);
    }

    /// <summary>
    /// Persists the user role.
    /// </summary>
    /// <param name="user">The user.</param>
    /// <param name="role">The role.</param>
    /// <param name="delete">if set to <c>true</c> [delete].</param>
    /// <param name="apiSession">The API session.</param>
    public void PersistUserRole(User user, Role role, bool delete, IApiSession apiSession)
    {
      // insert or delete user role
      bool isApiCall = apiSession?.SqlExecutionHandle != null;

      string sql;
      // Only the user's and role's Guids are used. Neither object is reloaded or checked against
      // T_Role or T_OBJ26.
      Guid roleId = role.RoleId;

      if (!delete)
      {
        sql = "SELECT G FROM T_UserRole WHERE UserID = @userId AND RoleID = @roleId";

        using (DataSetRecordSet dr = isApiCall ? apiSession.SqlExecutionHandle.ExecuteQuery(new Statement(sql,
          new Dictionary<string, object>() { { "userId", user.UserId }, { "roleId", roleId } }), 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(new Statement(sql,
          new Dictionary<string, object>() { { "userId", user.UserId }, { "roleId", roleId } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            // The insert is skipped when the pair is already linked, so this method never adds a
            // second link for the same user and role.
            if (reader.HasRows)
            {
              return;
            }
            else
            {
              sql = "INSERT INTO T_UserRole (G, UserID, RoleID) VALUES (newid(),@userId,@roleId)";
              if (isApiCall)
              {
                apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
                  new Dictionary<string, object>() { { "userId", user.UserId }, { "roleId", roleId } }), 0, 0);
              }
              else
              {
                _context.ExecuteNonQuery(new Statement(sql,
                  new Dictionary<string, object>() { { "userId", user.UserId }, { "roleId", roleId } }), true, false, false, 0, 0);
              }
            }
          }
        }
      }
      else
      {
        // Deletes every link row for the pair. When no row matches, the statement simply affects
        // nothing.
        sql = "DELETE FROM T_UserRole WHERE UserID = @userId and RoleID = @roleId";

        if (isApiCall)
        {
          apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
            new Dictionary<string, object>() { { "userId", user.UserId }, { "roleId", roleId } }), 0, 0);
        }
        else
        {
          _context.ExecuteNonQuery(new Statement(sql,
            new Dictionary<string, object>() { { "userId", user.UserId }, { "roleId", roleId } }), true, false, false, 0, 0);
        }
      }
    }

    /// <summary> Persists the sub roles.</summary>
    /// <param name="list">The list.</param>
    /// <param name="parentRoleId">The parent role id.</param>
    /// <param name="apiSession">The API session</param>
    private void PersistSubRoles(RoleList list, Guid parentRoleId, IApiSession apiSession)
    {
      foreach (Role role in list)
      {
        // A parent already set on a sub role is kept; only sub roles without one are attached to
        // parentRoleId.
        if (role.ParentRoleId == Guid.Empty)
        {
          role.ParentRoleId = parentRoleId;
        }

        // Bounds are set before PersistRole, so a new sub role is inserted as its parent's first
        // child. For a sub role already in the tree, SetLftRgtValue leaves the bounds alone and
        // SaveRole later reloads them from the row.
        SetLftRgtValue(role, apiSession);

        PersistRole(role, apiSession);
      }
    }

    /// <summary> Sets the LFT RGT value.</summary>
    /// <param name="role">The role.</param>
    /// <param name="apiSession">The API session</param>
    private void SetLftRgtValue(Role role, IApiSession apiSession)
    {
      // Root roles keep whatever bounds they carry; InsertNewRole later replaces zeros with 1 and
      // 2.
      if (role.ParentRoleId == Guid.Empty)
      {
        return;
      }

      // The parent's RoleTree is inherited first, because both the name check and the nested-set
      // shifts are scoped to that tree.
      SetRoleTree(role, apiSession);

      using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ?
      apiSession.SqlExecutionHandle.ExecuteQuery(new Statement("SELECT G from T_Role WHERE Name = @role and RoleTree = @roletree",
      new Dictionary<string, object>() { { "role", role.Name }, { "roletree", role.RoleTree } }), 0, 0) :
      _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G from T_Role WHERE Name = @role and RoleTree = @roletree",
        new Dictionary<string, object>() { { "role", role.Name }, { "roletree", role.RoleTree } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          // A node that already exists in the tree keeps its current bounds.
          if (reader.HasRows)
          {
            return;
          }

          using (DataSetRecordSet de = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(new Statement("SELECT lft FROM T_Role where G = @G",
            new Dictionary<string, object>() { { "G", role.ParentRoleId } }), 0, 0)
            : _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT lft FROM T_Role where G = @G",
              new Dictionary<string, object>() { { "G", role.ParentRoleId } }), true, false, 0))
          {
            using (System.Data.DataTableReader dataReader = de.CreateDataReader())
            {
              while (dataReader.Read())
              {
                // The new node is placed directly after the parent's lft. Example: parent lft 3
                // gives lft 4, rgt 5, and UpdateNestedSetAndInsert then shifts every lft and rgt
                // >= 4 by 2 to make room. With no parent row the loop does not run and the bounds
                // stay unchanged.
                role.RoleLft = Convert.ToInt32(dataReader["lft"]) + 1;
                role.RoleRgt = role.RoleLft + 1;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Sets the role tree.
    /// </summary>
    /// <param name="role">The role.</param>
    /// <param name="apiSession">The API session</param>
    private void SetRoleTree(Role role, IApiSession apiSession)
    {
      if (role.ParentRoleId == Guid.Empty)
      {
        return;
      }

      using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(new Statement("SELECT RoleTree FROM T_Role WHERE G = @G",
        new Dictionary<string, object>() { { "G", role.ParentRoleId } }), 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT RoleTree FROM T_Role WHERE G = @G",
        new Dictionary<string, object>() { { "G", role.ParentRoleId } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            // Copying the parent's RoleTree keeps it identical for all nodes of one tree. If the
            // parent Guid has no row, the role's RoleTree is left as it was.
            role.RoleTree = reader["RoleTree"].ToString();
          }
        }
      }
    }

    /// <summary>
    /// Saves the table and field right of the role.
    /// </summary>
    /// <param name="rightList">The right list.</param>
    /// <param name="roleName">Name of the role.</param>
    /// <param name="installId">The install id.</param>
    /// <param name="apiSession">The API session.</param>
    public void SaveGlobalTableFieldRights(List<hr.RightAdapter> rightList, string roleName, string installId, IApiSession apiSession)
    {
      // Each element is routed by its runtime type to the matching save method; elements of any
      // other RightAdapter type are skipped. All rights are stored against roleName, not a role
      // Guid.
      foreach (var rightElem in rightList)
      {
        // global Table
        if (rightElem is hr.GlobalRight)
        {
          SaveGlobalRight(roleName, rightElem as hr.GlobalRight, apiSession);
        } 
        else if(rightElem is hr.TableRight)
        {
          SaveTableRight(roleName, rightElem as hr.TableRight, apiSession);
        }
        else if(rightElem is hr.FieldRight)
        {
          SaveFieldRight(roleName, rightElem as hr.FieldRight, apiSession);
        }
      }
    }

    /// <summary>
    /// Filters the mixed Rights collection down to global rights and saves each one against
    /// role.Name.
    /// </summary>
    internal void PersistGlobalRight(Role role, IApiSession apiSession)
    {
      // global rights
      var q = role.Rights.OfType<hr.GlobalRight>();

      foreach (hr.GlobalRight gblRight in q)
      {
        SaveGlobalRight(role.Name, gblRight, apiSession);
      }
    }

    private void SaveGlobalRight(string roleName, hr.GlobalRight gblRight, IApiSession apiSession)
    {
      string gblRightEncode;

      // A right with a Guid is updated when its row exists. A right without a Guid, or one whose
      // Guid has no row, goes to InsertNewGlobalRight, which first looks for a global right
      // already linked to the role.
      if (gblRight.RightID != Guid.Empty)
      {
        string sql = "SELECT G from T_GlobalRight WHERE G = @rightid";

        using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(new Statement(sql,
          new Dictionary<string, object>() { { "rightid", gblRight.RightID } }), 0, 0) :
          _context.ExecuteQuery<DataSetRecordSet>(new Statement(sql,
            new Dictionary<string, object>() { { "rightid", gblRight.RightID } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            while (reader.Read())
            {
              // BitEncoder turns the list into the string stored in the GlobalRight column; the
              // insert path uses the same encoding.
              gblRightEncode = BitEncoder.EncodeBits(gblRight.GblRightList);

              sql = "UPDATE T_GlobalRight set GlobalRight = @gblright WHERE G = @rightid";

              if (apiSession?.SqlExecutionHandle == null)
              {
                _context.ExecuteNonQuery(new Statement(sql,
                  new Dictionary<string, object>() { { "rightid", gblRight.RightID }, { "gblright", gblRightEncode } }), true, false, false, 0, 0);
              }
              else
              {
                apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
                  new Dictionary<string, object>() { { "rightid", gblRight.RightID }, { "gblright", gblRightEncode } }), 0, 0);
              }
            }

            // When the row existed, the update was the whole job.
            if (reader.HasRows)
            {
              return;
            }

            InsertNewGlobalRight(gblRight, roleName, apiSession);
          }
        }
      }
      else
      {
        InsertNewGlobalRight(gblRight, roleName, apiSession);
      }
    }


    /// <summary>
    /// Filters role.Rights down to table rights and saves each one against role.Name.
    /// </summary>
    internal void PersistTableRight(Role role, IApiSession apiSession)
    {
      // table rights
      var q = role.Rights.OfType<hr.TableRight>();

      foreach (hr.TableRight tblRight in q)
      {
        SaveTableRight(role.Name, tblRight, apiSession);
      }
    }

    private void SaveTableRight(string roleName, hr.TableRight tblRight, IApiSession apiSession)
    {
      if (tblRight.RightID != Guid.Empty)
      {
        string sql = "SELECT G from T_TableRight WHERE G = @rightid";

        using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(
          new Statement(sql, new Dictionary<string, object>() { { "rightid", tblRight.RightID } }), 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(
            new Statement(sql, new Dictionary<string, object>() { { "rightid", tblRight.RightID } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            while (reader.Read())
            {
              // TableNo is rewritten along with the right value, so a right found by its Guid can
              // point at a different table afterwards. TblRights is stored as its Int32 value.
              sql = "UPDATE T_TableRight set TableRight = @tblright, TableNo = @tblno WHERE G = @rightid";

              if (apiSession?.SqlExecutionHandle == null)
              {
                _context.ExecuteNonQuery(
                  new Statement(sql,
                    new Dictionary<string, object>() { { "rightid", tblRight.RightID }, { "tblright", Convert.ToInt32(tblRight.TblRights) }, { "tblno", tblRight.TblNo } }), true, false, false, 0, 0);
              }
              else
              {
                apiSession.SqlExecutionHandle.ExecuteNonQuery(
                  new Statement(sql,
                    new Dictionary<string, object>() { { "rightid", tblRight.RightID }, { "tblright", Convert.ToInt32(tblRight.TblRights) }, { "tblno", tblRight.TblNo } }), 0, 0);
              }
            }

            if (reader.HasRows)
            {
              return;
            }

            InsertNewTableRight(tblRight, roleName, apiSession);
          }
        }
      }
      else
      {
        InsertNewTableRight(tblRight, roleName, apiSession);
      }
    }

    /// <summary>
    /// Filters role.Rights down to field rights and saves each one against role.Name.
    /// </summary>
    internal void PersistFieldRight(Role role, IApiSession apiSession)
    {
      // field rights
      var q = role.Rights.OfType<hr.FieldRight>();

      foreach (hr.FieldRight fieldRight in q)
      {
        SaveFieldRight(role.Name, fieldRight, apiSession);
      }
    }

    private void SaveFieldRight(string roleName, hr.FieldRight fieldRight, IApiSession apiSession)
    {
      if (fieldRight.RightID != Guid.Empty)
      {
        string sql = "SELECT G from T_FIELDRIGHT WHERE G = @rightid";
        using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(
                new Statement(sql, new Dictionary<string, object>() { { "rightid", fieldRight.RightID } }), 0, 0) :
                _context.ExecuteQuery<DataSetRecordSet>(new Statement(sql, new Dictionary<string, object>() { { "rightid", fieldRight.RightID } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            while (reader.Read())
            {
              // FieldRight, TableNo and FIELDID are all overwritten for the row found by Guid.
              sql = "UPDATE T_FIELDRIGHT set FieldRight = @tblright, TableNo = @tblno, FIELDID = @fId WHERE G = @rightid";
              if (apiSession?.SqlExecutionHandle == null)
              {
                _context.ExecuteNonQuery(new Statement(sql,
                  new Dictionary<string, object>()
                  {
                    { "rightid", fieldRight.RightID },
                    { "tblright", Convert.ToInt32(fieldRight.FieldRights) },
                    { "tblno", fieldRight.TblNo },
                    { "fId", fieldRight.FId }
                  }), true, false, false, 0, 0);
              }
              else
              {
                apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
                  new Dictionary<string, object>()
                  {
                    { "rightid", fieldRight.RightID },
                    { "tblright", Convert.ToInt32(fieldRight.FieldRights) },
                    { "tblno", fieldRight.TblNo },
                    { "fId", fieldRight.FId }
                  }), 0, 0);
              }
            }
            if (reader.HasRows)
            {
              return;
            }

            InsertNewFieldRight(fieldRight, roleName, apiSession);
          }
        }
      }
      else
      {
        InsertNewFieldRight(fieldRight, roleName, apiSession);
      }
    }

    /// <summary>
    /// Looks for a field right already linked to the role for the same table and field. If one
    /// exists, its Guid is adopted and its value overwritten; otherwise a new T_FieldRight row and
    /// a T_FieldRightRole link are inserted. So this path does not add a second linked right for a
    /// table and field that already has one.
    /// </summary>
    private void InsertNewFieldRight(hr.FieldRight fieldRight, string roleName, IApiSession apiSession)
    {
      // select right from table right and role
      string sql = "SELECT distinct T_FieldRight.G, T_FieldRight.FieldRight FROM "
                  + "T_Role INNER JOIN (T_FieldRightRole INNER JOIN T_FieldRight "
                  + "ON T_FieldRightRole.RightID = T_FieldRight.G) ON "
                  + "T_Role.Name = T_FieldRightRole.Role "
                  + "WHERE T_FieldRight.TableNo = @tblno and T_FieldRight.FIELDID = @fId and T_Role.Name = @role";

      // The join reaches the role through T_Role by name, so a role name with no T_Role row finds
      // nothing and leads to an insert. DISTINCT folds the repeats that appear when the name
      // exists in several trees.
      using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(
        new Statement(sql, new Dictionary<string, object>()
        {
          { "role", roleName },
          { "tblno", fieldRight.TblNo },
          { "fId", fieldRight.FId }
        }), 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(
        new Statement(sql, new Dictionary<string, object>()
        {
          { "role", roleName },
          { "tblno", fieldRight.TblNo },
          { "fId", fieldRight.FId }
        }),
        true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            fieldRight.RightID = new Guid(reader["G"].ToString());

            sql = "UPDATE T_FieldRight SET FieldRight = @fieldright WHERE G = @rightid";
            if (apiSession?.SqlExecutionHandle == null)
            {
              _context.ExecuteNonQuery(new Statement(sql, new Dictionary<string, object>()
              {
                { "fieldright", Convert.ToInt32(fieldRight.FieldRights) },
                { "rightid", fieldRight.RightID }
              }), true, false, false, 0, 0);
            }
            else
            {
              apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql, new Dictionary<string, object>()
              {
                { "fieldright", Convert.ToInt32(fieldRight.FieldRights) },
                { "rightid", fieldRight.RightID }
              }), 0, 0);
            }
          }

          // if field right exist quit method
          if (reader.HasRows)
          {
            return;
          }

          // A Guid the caller already set is kept for the new row; only an empty one is replaced.
          if (fieldRight.RightID == Guid.Empty)
          {
            fieldRight.RightID = Guid.NewGuid();
          }

          // The right row is written before its link row, and the link stores the role name under
          // a database-generated key.
          sql = "INSERT INTO T_FieldRight (G, FieldRight, TableNo, FIELDID) VALUES (@rightid, @tblright, @tblno, @fId)";

          if (apiSession?.SqlExecutionHandle == null)
          {
            _context.ExecuteNonQuery(new Statement(sql, new Dictionary<string, object>()
            {
              { "rightid", fieldRight.RightID },
              { "tblright", Convert.ToInt32(fieldRight.FieldRights) },
              { "tblno", fieldRight.TblNo },
              { "fId", fieldRight.FId }
            }), true, false, false, 0, 0);
          }
          else
          {
            apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql, new Dictionary<string, object>()
            {
              { "rightid", fieldRight.RightID },
              { "tblright", Convert.ToInt32(fieldRight.FieldRights) },
              { "tblno", fieldRight.TblNo },
              { "fId", fieldRight.FId }
            }), 0, 0);
          }

          sql = "INSERT into T_FieldRightRole (G, RightID, Role) values (newid(), @rightid, @role)";

          if (apiSession?.SqlExecutionHandle == null)
          {
            _context.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>() { { "rightid", fieldRight.RightID }, { "role", roleName } }), true, false, false, 0, 0);
          }
          else
          {
            apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>() { { "rightid", fieldRight.RightID }, { "role", roleName } }), 0, 0);
          }
        }
      }
    }

    /// <summary>
    /// Global rights are matched on role name alone. Every global right linked to the role gets the
    /// new encoding, and the last one read supplies the Guid. A new right and link are inserted
    /// only when the role has none.
    /// </summary>
    private void InsertNewGlobalRight(hr.GlobalRight gblRight, string roleName, IApiSession apiSession)
    {
      // select right from table right and role
      var sql = "SELECT T_GlobalRight.G, T_GlobalRight.GlobalRight FROM "
                  + "T_GlobalRight INNER JOIN T_GlobalRightRole ON "
                  + "T_GlobalRight.G = T_GlobalRightRole.RightID "
                  + "where T_GlobalRightRole.Role = @role";

      // Encoded once up front, since both the update and the insert store this same value.
      string gblRightEncode = BitEncoder.EncodeBits(gblRight.GblRightList);

      using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(
        new Statement(sql, new Dictionary<string, object>()
        {
          { "role",roleName }
        }), 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(
        new Statement(sql, new Dictionary<string, object>()
        {
          { "role",roleName }
        }),
        true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            gblRight.RightID = new Guid(reader["G"].ToString());

            sql = "UPDATE T_GlobalRight set GlobalRight = @gblright where G = @rightid";

            if (apiSession?.SqlExecutionHandle == null)
            {
              _context.ExecuteNonQuery(new Statement(sql,
                new Dictionary<string, object>()
                {
                  { "rightid", gblRight.RightID },
                  { "gblright", gblRightEncode }
                }), true, false, false, 0, 0);
            }
            else
            {
              apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
                new Dictionary<string, object>()
                {
                  { "rightid", gblRight.RightID },
                  { "gblright", gblRightEncode }
                }), 0, 0);
            }
          }

          // if global right exist quit method
          if (reader.HasRows)
          {
            return;
          }

          if (gblRight.RightID == Guid.Empty)
          {
            gblRight.RightID = Guid.NewGuid();
          }

          sql = "INSERT INTO T_GlobalRight (G, GlobalRight) VALUES (@rightid, @gblright)";

          if (apiSession?.SqlExecutionHandle == null)
          {
            _context.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>() { { "rightid", gblRight.RightID }, { "gblright", gblRightEncode } }), true, false, false, 0, 0);
          }
          else
          {
            apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>() { { "rightid", gblRight.RightID }, { "gblright", gblRightEncode } }), 0, 0);
          }

          sql = "INSERT into T_GlobalRightRole (G, RightID, Role) values (newid(), @rightid, @role)";

          if (apiSession?.SqlExecutionHandle == null)
          {
            _context.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>() { { "rightid", gblRight.RightID }, { "role", roleName } }), true, false, false, 0, 0);
          }
          else
          {
            apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>() { { "rightid", gblRight.RightID }, { "role", roleName } }), 0, 0);
          }
        }
      }
    }

    /// <summary>
    /// Same pattern as the field-right insert, keyed by role name and TableNo. An existing linked
    /// right for that table is updated; otherwise a new right row and a T_TableRightRole link are
    /// added.
    /// </summary>
    private void InsertNewTableRight(hr.TableRight tblRight, string roleName, IApiSession apiSession)
    {
      // select right from table right and role
      var sql = "SELECT distinct T_TableRight.G, T_TableRight.TableRight FROM "
                  + "T_Role INNER JOIN (T_TableRightRole INNER JOIN T_TableRight "
                  + "ON T_TableRightRole.RightID = T_TableRight.G) ON "
                  + "T_Role.Name = T_TableRightRole.Role "
                  + "WHERE T_TableRight.TableNo = @tblno and T_Role.Name = @role";

      using (DataSetRecordSet dr = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(
        new Statement(sql, new Dictionary<string, object>()
        {
          { "role", roleName },
          { "tblno", tblRight.TblNo }
        }), 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(
        new Statement(sql, new Dictionary<string, object>()
        {
          { "role", roleName },
          { "tblno", tblRight.TblNo }
        }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            // With several linked rows for the table, each is updated and the right object ends up
            // with the last Guid read.
            tblRight.RightID = new Guid(reader["G"].ToString());

            sql = "UPDATE T_TableRight SET TableRight = @tblright, TableNo = @tblno WHERE G = @rightid";

            if (apiSession?.SqlExecutionHandle == null)
            {
              _context.ExecuteNonQuery(new Statement(sql,
                new Dictionary<string, object>()
                {
                  { "tblright", Convert.ToInt32(tblRight.TblRights) },
                  { "tblno", tblRight.TblNo },
                  { "rightid", tblRight.RightID }
                }), true, false, false, 0, 0);
            }
            else
            {
              apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
                new Dictionary<string, object>()
                {
                  { "tblright", Convert.ToInt32(tblRight.TblRights) },
                  { "tblno", tblRight.TblNo },
                  { "rightid", tblRight.RightID }
                }), 0, 0);
            }
          }

          // if table right exist quit method
          if (reader.HasRows)
          {
            return;
          }

          if (tblRight.RightID == Guid.Empty)
          {
            tblRight.RightID = Guid.NewGuid();
          }

          sql = "INSERT INTO T_TableRight (G, TableRight, TableNo) VALUES (@rightid, @tblright, @tblno)";

          if (apiSession?.SqlExecutionHandle == null)
          {
            _context.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>()
              {
                { "rightid", tblRight.RightID },
                { "tblright", Convert.ToInt32(tblRight.TblRights) },
                { "tblno", tblRight.TblNo }
              }), true, false, false, 0, 0);
          }
          else
          {
            apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>()
              {
                { "rightid", tblRight.RightID },
                { "tblright", Convert.ToInt32(tblRight.TblRights) },
                { "tblno", tblRight.TblNo }
              }), 0, 0);
          }

          sql = "INSERT into T_TableRightRole (G, RightID, Role) values (newid(), @rightid, @role)";

          if (apiSession?.SqlExecutionHandle == null)
          {
            _context.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>() { { "rightid", tblRight.RightID }, { "role", roleName } }), true, false, false, 0, 0);
          }
          else
          {
            apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement(sql,
              new Dictionary<string, object>() { { "rightid", tblRight.RightID }, { "role", roleName } }), 0, 0);
          }
        }
      }
    }

    /// <summary>
    /// Inserts a new role.
    /// </summary>
    /// <param name="role">The role.</param>
    /// <param name="apiSession">The API session</param>
    private void InsertNewRole(Role role, IApiSession apiSession)
    {
      // A zero in either bound means no position was computed, which happens for a role without a
      // parent. Such a role becomes the root of its own tree at 1..2. Example: for an empty tree,
      // the shift in UpdateNestedSetAndInsert then touches no other row.
      if (role.RoleLft == 0 || role.RoleRgt == 0)
      {
        role.RoleLft = 1;
        role.RoleRgt = 2;
      }

      // Inserts the row and rebinds the in-memory sub roles to the new Guid; the sub roles
      // themselves are written later by the caller's recursion.
      UpdateNestedSetAndRole(role, apiSession);

      // if new parent role exist, insert in tree node
      if (role.ParentRoleId == Guid.Empty)
      {
        return;
      }

      // zuerst muss der Name des Parent Nodes geholt werden, um den richtigen Roletree zu erhalten
      string roleTree = string.Empty;
      // Same copy into other trees as in AddExistingSubRoleToRole, except that these statements go
      // through the API session when one is present.
      string sql = "SELECT Name FROM T_Role WHERE G = @roleid";
      using (DataSetRecordSet ds = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(
        new Statement(sql, new Dictionary<string, object>() { { "roleid", role.ParentRoleId } }), 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(
        new Statement(sql, new Dictionary<string, object>() { { "roleid", role.ParentRoleId } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = ds.CreateDataReader())
        {
          while (reader.Read())
          {
            roleTree = reader["Name"].ToString();
          }
        }
      }

      // Stops unless the parent is its tree's root, recognised by its Name equal to the RoleTree.
      if (roleTree != role.RoleTree)
      {
        return;
      }

      // der RoleTree ist der gleiche wie der vom Parent
      // dann sollen alle Nodes mit dem der RoleTree vom Parent namen auch mit den RoleTree ergänzt werden
      sql = "SELECT G, RoleTree FROM T_Role WHERE Name = @roletree AND RoleTree <> @roletree";
      using (DataSetRecordSet ds = apiSession?.SqlExecutionHandle != null ? apiSession.SqlExecutionHandle.ExecuteQuery(
        new Statement(sql, new Dictionary<string, object>() { { "roletree", role.RoleTree } }), 0, 0) : _context.ExecuteQuery<DataSetRecordSet>(
        new Statement(sql, new Dictionary<string, object>() { { "roletree", role.RoleTree } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = ds.CreateDataReader())
        {
          while (reader.Read())
          {
            // hier alle Nodes ermitteln die den RoleTree als Namen haben aber selber nicht mit dem RoleTree beginnen
            Role outerNode = role;
            // The same role object is reused for each outer occurrence, so after the loop
            // role.RoleId and RoleTree describe the last copy inserted.
            outerNode.ParentRoleId = new Guid(reader["G"].ToString());
            outerNode.RoleTree = reader["RoleTree"].ToString();
            SetLftRgtValue(outerNode, apiSession);

            UpdateNestedSetAndRole(outerNode, apiSession);

            // Each copy gets its own duplicated sub roles, because UpdateNestedSetAndRole has
            // rebound the sub role list to the copy's Guid.
            DuplicateSubRoles(outerNode.SubRoleList, outerNode.RoleId, apiSession);
          }
        }
      }
    }

    /// <summary>
    /// Removes the role from role.
    /// </summary>
    /// <param name="parentRole">The parent role.</param>
    /// <param name="subRole">The sub role.</param>
    public void RemoveSubRoleFromRole(Role parentRole, Role subRole)
    {
      // es werden alle Einträge aus dem NestedSet bearbeitet die nicht mit Parent beginnen
      UpdateNestedSetAndDelete(subRole);

      // zus. gibt es evtl. außenstehende Nodes mit dem gleichen Namen aber einem anderen RoleTree
      // diese müssen mitbearbeitet werden
      using (DataSetRecordSet ds = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G, Name, RoleTree, lft, rgt FROM T_Role WHERE Name = @role AND RoleTree <> Name",
        new Dictionary<string, object>() { { "role", parentRole.Name } }), true, false, 0))
      {
        // The first delete uses subRole's lft, rgt and RoleTree as passed in, so they must
        // describe its row in the parent's tree. This query then selects every occurrence of the
        // parent that is not a tree root (RoleTree differs from Name), that is, the parent
        // embedded in other trees.
        using (System.Data.DataTableReader reader = ds.CreateDataReader())
        {
          while (reader.Read())
          {
            // hier nun alle Teilbäume mit gleichem Namen updaten
            using (DataSetRecordSet dsubRole = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G, lft, rgt FROM T_Role WHERE Name = @role AND RoleTree = @roletree",
              new Dictionary<string, object>() {
                { "role", subRole.Name },
                { "roletree", reader["RoleTree"].ToString() }
              }), true, false, 0))
            {
              using (System.Data.DataTableReader subReader = dsubRole.CreateDataReader())
              {
                // Within each such tree, every node named like the sub role is deleted together
                // with its subtree.
                while (subReader.Read())
                {
                  // subRole is the same object for each match, so the caller's instance ends up
                  // holding the Guid, bounds and tree of the last node deleted.
                  Role outerNode = subRole;
                  outerNode.RoleId = new Guid(subReader["G"].ToString());
                  outerNode.RoleLft = Convert.ToInt32(subReader["lft"]);
                  outerNode.RoleRgt = Convert.ToInt32(subReader["rgt"]);
                  outerNode.RoleTree = reader["RoleTree"].ToString();

                  UpdateNestedSetAndDelete(outerNode);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Updates the nested set and delete.
    /// </summary>
    /// <param name="role">The role.</param>
    private void UpdateNestedSetAndDelete(Role role)
    {
      // Runs on the pool in its own transaction, opened for the install id of the thread's
      // SecurityToken; an API session is never used here.
      Transaction trans = _context.CreateTransaction(SecurityToken.FromThread().InstallId, false);

      try
      {
        // remove from role tree
        trans.ExecuteNonQuery(new Statement("DELETE from T_Role where lft between @lft and @rgt and RoleTree=@roletree",
          new Dictionary<string, object>() { { "roletree", role.RoleTree }, { "lft", role.RoleLft }, { "rgt", role.RoleRgt } }), true);

        // Closes the gap left by the subtree, whose width is rgt - lft + 1. Example: root 1..6
        // with children B 2..3 and C 4..5; deleting B removes lft 2..3 (width 2), so C becomes
        // 2..3 and the root's rgt 6 becomes 4.
        trans.ExecuteNonQuery(new Statement("UPDATE T_Role set lft = (lft - (@rgt - @lft + 1)) where lft > @rgt and RoleTree=@roletree",
          new Dictionary<string, object>() { { "roletree", role.RoleTree }, { "lft", role.RoleLft }, { "rgt", role.RoleRgt } }), true);

        trans.ExecuteNonQuery(new Statement("UPDATE T_Role set rgt = (rgt - (@rgt - @lft + 1)) where rgt > @rgt and RoleTree=@roletree",
          new Dictionary<string, object>() { { "roletree", role.RoleTree }, { "lft", role.RoleLft }, { "rgt", role.RoleRgt } }), true);

        trans.Commit();
      }
      catch (Exception ex)
      {
        // Any failure rolls back all three statements and is only logged, so callers are not told
        // that nothing was deleted.
        trans.Rollback();
        LogWrapper.Write("Error at updating table T_Role " + ex.Message);
      }
    }

    /// <summary>
    /// Updates the nested set and insert.
    /// </summary>
    /// <param name="role">The role</param>
    /// <param name="apiSession">The API session.</param>
    /// <exception cref="RuleException">64815 Saving failed!</exception>
    private void UpdateNestedSetAndRole(Role role, IApiSession apiSession)
    {
      // The order matters: UpdateSubRoleList reads role.RoleId, which the insert has just replaced
      // with a new Guid.
      UpdateNestedSetAndInsert(role, apiSession);
      UpdateSubRoleList(role);
    }

    /// <summary>
    /// Updates the role tree in sub-roles.
    /// </summary>
    /// <param name="role">The role.</param>
    private static void UpdateSubRoleList(Role role)
    {
      // Recursively moves the in-memory sub roles into the parent's tree and clears their Guids,
      // so the next PersistRole treats each as a new row under role.RoleId. Nothing is written to
      // the database here.
      foreach (var subrole in role.SubRoleList)
      {
        subrole.RoleTree = role.RoleTree;
        subrole.RoleId = Guid.Empty;
        subrole.ParentRoleId = role.RoleId;

        // Recursion
        UpdateSubRoleList(subrole);
      }
    }

    /// <summary>
    /// Duplicates the sub roles.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <param name="parentRoleId">The parent role id.</param>
    /// <param name="apiSession">The API session.</param>
    private void DuplicateSubRoles(IEnumerable<Role> list, Guid parentRoleId, IApiSession apiSession)
    {
      foreach (Role role in list)
      {
        // Unlike PersistSubRoles, the parent is always overwritten and the Guid cleared. Every
        // entry therefore becomes a new row under parentRoleId, even one that already had a row.
        role.ParentRoleId = parentRoleId;
        role.RoleId = Guid.Empty;

        PersistRole(role, apiSession);
      }
    }

    /// <summary>
    /// Updates the nested set and insert.
    /// </summary>
    /// <param name="role">The role.</param>
    /// <param name="apiSession">The API session</param>
    private void UpdateNestedSetAndInsert(Role role, IApiSession apiSession)
    {
      // A local transaction is opened only on the pool path; on the API path every statement goes
      // straight through the session handle.
      Transaction trans = null;

      if (apiSession?.SqlExecutionHandle == null)
      {
        trans = _context.CreateTransaction(SecurityToken.FromThread().InstallId, false);
      }

      try
      {
        // Opens a two-wide gap at role.RoleLft. Example: root 1..2 and a new first child at lft 2.
        // The rgt >= 2 update turns the root into 1..4, the lft >= 2 update matches nothing, and
        // the child is inserted as 2..3. The two updates touch different columns, so their order
        // does not change the result.
        Statement stmt = new Statement("UPDATE T_Role SET rgt = rgt + 2 WHERE rgt >= @lft AND RoleTree = @roletree",
          new Dictionary<string, object>() { { "roletree", role.RoleTree }, { "lft", role.RoleLft } });

        if (apiSession?.SqlExecutionHandle == null)
        {
          trans.ExecuteNonQuery(stmt, true);
        }
        else
        {
          apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
        }


        stmt = new Statement("UPDATE T_Role SET lft = lft + 2 WHERE lft >= @lft AND RoleTree = @roletree",
          new Dictionary<string, object>() { { "roletree", role.RoleTree }, { "lft", role.RoleLft } });

        if (apiSession?.SqlExecutionHandle == null)
        {
          trans.ExecuteNonQuery(stmt, true);
        }
        else
        {
          apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
        }


        // The role always gets a new Guid here, replacing any earlier one. UpdateSubRoleList and
        // the loops that copy the role into other trees read it afterwards.
        role.RoleId = Guid.NewGuid();

        // lft and rgt are stored as given, so a new node is expected to satisfy rgt = lft + 1;
        // SetLftRgtValue and InsertNewRole produce such pairs.
        stmt = new Statement("INSERT INTO T_Role (G, Name, RoleTree, lft, rgt, PERS_FUNCTIONALGROUP, ICON) VALUES (@roleid, @role, @roletree, @lft, @rgt, @persFuncGroup, @icon)",
          new Dictionary<string, object>()
          {
            { "roleid", role.RoleId },
            { "role", role.Name },
            { "roletree", role.RoleTree },
            { "lft", role.RoleLft },
            { "rgt", role.RoleRgt },
            { "persFuncGroup", role.IsPersFunctionalGroup },
            { "icon", role.Icon }
          });

        if (apiSession?.SqlExecutionHandle == null)
        {
          trans.ExecuteNonQuery(stmt, true);
          // Commit comes only after the insert, so both shifts and the new row land together or,
          // on failure, not at all.
          trans.Commit();
        }
        else
        {
          apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
        }
      }
      catch (Exception ex)
      {
        // On the pool path the error is rolled back and logged, and the caller carries on. On the
        // API path a RuleException with number 64815 is thrown instead, and the log line below is
        // not reached.
        if (apiSession?.SqlExecutionHandle == null)
        {
          trans.Rollback();
        }
        else
        {
          throw new RuleException("0.Data.Saved", 64815, "Fehler beim Speichern");
        }
        LogWrapper.Write(string.Format("Error at insert role {0} in table T_Role {1}", role.Name, ex.Message));
      }
    }

    /// <summary>
    /// Inserts a new user.
    /// </summary>
    /// <param name="user">The user.</param>
    /// <param name="pw">The pw.</param>
    /// <param name="installId">The install id.</param>
    /// <param name="mandantId">The mandant id.</param>
    /// <param name="restrictionOptions">The restriction options.</param>
    /// <param name="userId">UserName of current user</param>
    /// <param name="apiSession">Session when API call </param>
    public void InsertNewUser(User user, string pw, string installId, int mandantId, RestrictionSet restrictionOptions, string userId, IApiSession apiSession)
    {
      // The Guid is created here and written back to user.UserId only after the insert returns, so
      // an insert that throws leaves UserId unchanged.
      Guid guid = Guid.NewGuid();

      // USERACC takes the default value of a term entry from the element at index 0 of
      // SvoAccessManager; every other value comes from the user object and the arguments.
      Dictionary<string, object> dict = new Dictionary<string, object>
      {
        { "guid", guid },
        { "mandant", mandantId },
        { "userid", user.Username },
        { "passw", pw },
        { "def", user.DefPath },
        { "acctype", user.UserType },
        { "accdom", user.DomainUserName },
        { "login", user.LoginName },
        { "useracc", SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Direct").DefaultValue },
        { "locale", user.Locale }
      };

      if (apiSession?.SqlExecutionHandle != null)
      {
        apiSession.SqlExecutionHandle.ExecuteNonQuery(new Statement("INSERT INTO T_OBJ26 (G, M, USERID, PASSWD, DEFWORLD, ACCTYPE, ACCDOM, USERACC, USERLOCALE, LOGIN) VALUES (@guid, @mandant, @userid, @passw, @def, @acctype, @accdom, @useracc, @locale, @login)", dict), 0, 0);
      }
      else
      {
        _context.ExecuteNonQuery(new Statement("INSERT INTO T_OBJ26 (G, M, USERID, PASSWD, DEFWORLD, ACCTYPE, ACCDOM, USERACC, USERLOCALE, LOGIN) VALUES (@guid, @mandant, @userid, @passw, @def, @acctype, @accdom, @useracc, @locale, @login)", dict), true, false, false, 0, 0);
      }

      user.UserId = guid;
    }

    /// <summary> Deletes the role.</summary>
    /// <param name="role">role, which should be deleted</param>
    public void DeleteRole(Role role)
    {
      // First removes the subtree at the position held in role, then rereads every remaining row
      // with that name in any tree and removes each of those subtrees too. After the first pass,
      // the name-keyed right-link, client-mapping and restriction deletes inside RunRoleDeletion
      // match no further rows.
      RunRoleDeletion(role);

      using (DataSetRecordSet ds = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G, Name, RoleTree, lft, rgt FROM T_Role WHERE Name = @role",
        new Dictionary<string, object>() { { "role", role.Name } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = ds.CreateDataReader())
        {
          while (reader.Read())
          {
            // outerNode is the caller's role object, overwritten with each match's Guid, bounds
            // and tree before that subtree is deleted.
            Role outerNode = role;
            outerNode.RoleId = new Guid(reader["G"].ToString());
            outerNode.RoleLft = Convert.ToInt32(reader["lft"]);
            outerNode.RoleRgt = Convert.ToInt32(reader["rgt"]);
            outerNode.RoleTree = reader["RoleTree"].ToString();

            RunRoleDeletion(outerNode);
          }
        }
      }
    }

    /// <summary> Runs the after delete user.</summary>
    /// <param name="userId">user guid</param>
    /// <param name="apiSession">Api session, if called by API method</param>
    public void RunAfterDeleteUser(Guid userId, IApiSession apiSession=null)
    {
      // The four deletes run one after another, each on its own, and are all keyed by the user's
      // Guid. They go through the API session when one is present, otherwise through the pool.
      bool isApiCall = apiSession?.SqlExecutionHandle != null;

      var stmt = new Statement("DELETE FROM T_COMPONENT_ROLE WHERE ROLEID = @userId",
        new Dictionary<string, object>() { { "userId", userId } });

      if (isApiCall)
      {
        apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
      }
      else
      {
        _context.ExecuteNonQuery(stmt, true, false, false, 0, 0);
      }

      stmt = new Statement("DELETE FROM T_UserRole WHERE UserID = @userId",
        new Dictionary<string, object>() { { "userId", userId } });

      if (isApiCall)
      {
        apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
      }
      else
      {
        _context.ExecuteNonQuery(stmt, true, false, false, 0, 0);
      }

      stmt = new Statement("DELETE FROM T_USERSETTINGS WHERE USERNAME = @userId",
        new Dictionary<string, object>() { { "userId", userId } });

      if (isApiCall)
      {
        apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
      }
      else
      {
        _context.ExecuteNonQuery(stmt, true, false, false, 0, 0);
      }

      stmt = new Statement("DELETE FROM T_SERVCOORD_FAVORITES WHERE USERID = @userId",
        new Dictionary<string, object>() { { "userId", userId } });

      if (isApiCall)
      {
        apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
      }
      else
      {
        _context.ExecuteNonQuery(stmt, true, false, false, 0, 0);
      }

      // The rights caches of both API types are dropped after the links are gone. A failure there
      // is only logged, so the deletes above stand.
      try
      {
        CallableFactory.ClearCache(typeof(hr.IRightsApiExtended), true);
        CallableFactory.ClearCache(typeof(IRightsApi), true);
      }
      catch (Exception ex)
      {
        LogWrapper.Write("ClearRightsCache failed " + ex.Message);
      }
    }

    /// <summary> Runs the role deletion.</summary>
    /// <param name="role">The role.</param>
    private void RunRoleDeletion(Role role)
    {
      // One transaction removes the node's subtree, closes the gap in its tree with the same
      // arithmetic as UpdateNestedSetAndDelete, and deletes the role's dependent rows. On any
      // error everything is rolled back and only logged.
      Transaction trans = _context.CreateTransaction(SecurityToken.FromThread().InstallId, false);

      try
      {
        trans.ExecuteNonQuery(new Statement("DELETE from T_Role WHERE lft BETWEEN @lft AND @rgt AND RoleTree=@roletree",
          new Dictionary<string, object>() { { "roletree", role.RoleTree }, { "lft", role.RoleLft }, { "rgt", role.RoleRgt } }), true);

        trans.ExecuteNonQuery(new Statement("UPDATE T_Role SET lft = (lft - (@rgt - @lft + 1)) WHERE lft > @rgt AND RoleTree=@roletree",
          new Dictionary<string, object>() { { "roletree", role.RoleTree }, { "lft", role.RoleLft }, { "rgt", role.RoleRgt } }), true);

        trans.ExecuteNonQuery(new Statement("UPDATE T_Role SET rgt = (rgt - (@rgt - @lft + 1)) WHERE rgt > @rgt AND RoleTree=@roletree",
          new Dictionary<string, object>() { { "roletree", role.RoleTree }, { "lft", role.RoleLft }, { "rgt", role.RoleRgt } }), true);

        // Only link rows are removed here; the T_TableRight, T_GlobalRight and T_FieldRight rows
        // they pointed to are left in place.
        trans.ExecuteNonQuery(new Statement("DELETE FROM T_TableRightRole WHERE Role=@role",
          new Dictionary<string, object>() { { "role", role.Name } }), true);

        trans.ExecuteNonQuery(new Statement("DELETE FROM T_GlobalRightRole WHERE Role=@role",
          new Dictionary<string, object>() { { "role", role.Name } }), true);

        trans.ExecuteNonQuery(new Statement("DELETE FROM T_FieldRightRole WHERE Role=@role",
          new Dictionary<string, object>() { { "role", role.Name } }), true);

        trans.ExecuteNonQuery(new Statement("DELETE FROM T_Mandant_User WHERE ROLE like @role",
          new Dictionary<string, object>() { { "role", role.Name } }), true);

        trans.ExecuteNonQuery(new Statement("DELETE FROM T_RESTRICT WHERE f1 = @role",
          new Dictionary<string, object>() { { "role", role.Name } }), true);

        // Component-role rows are matched by the role's Guid, unlike the name-keyed deletes above.
        trans.ExecuteNonQuery(new Statement("DELETE FROM T_COMPONENT_ROLE WHERE ROLEID = @role",
          new Dictionary<string, object>() { { "role", role.RoleId } }), true);

        trans.Commit();
      }
      catch (Exception ex)
      {
        trans.Rollback();
        LogWrapper.Write(string.Format("Error at delete role {0} from table T_Role {1}", role.Name, ex.Message));
      }
    }

    /// <summary> Deletes a user.</summary>
    /// <param name="restrictionOptions">The options.</param>
    public void DeleteUser(string installId, Guid userId, string username, RestrictionSet restrictionOptions, IApiSession apiSession)
    {
      // The user row is deleted by Guid, and then RunAfterDeleteUser removes the dependent rows
      // through the same execution path.
      var stmt = new Statement("DELETE FROM T_OBJ26 WHERE G = @guid",
        new Dictionary<string, object>() { { "guid", userId } });

      if (apiSession?.SqlExecutionHandle != null)
      {
        apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
      }
      else
      {
        _context.ExecuteNonQuery(stmt, true, false, false, 0, 0);
      }

      RunAfterDeleteUser(userId, apiSession);
    }

    /// <summary> Persists the mandator mapping.</summary>
    /// <param name="roleName">Name of the role.</param>
    /// <param name="mandator">The mandator.</param>
    /// <param name="delete">if set to <c>true</c> [delete].</param>
    /// <param name="vfmUser">The VFM user.</param>
    public void PersistMandatorMapping(string roleName, string mandator, bool delete, string vfmUser)
    {
      // A client name with no T_MANDANT row leaves mandatorID at 0, and the mapping is then
      // written or deleted for CLIENTID 0. With several matching rows, the last one read is used.
      int mandatorID = 0;

      using (DataSetRecordSet dr = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT CLIENTID FROM T_MANDANT WHERE T_MANDANT.CLIENTNAME = @mandator",
        new Dictionary<string, object>() { { "mandator", mandator } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            mandatorID = Convert.ToInt32(reader["CLIENTID"]);
          }
        }
      }

      PersistMandatorMapping(roleName, delete, vfmUser, mandatorID);
    }

    /// <summary> Persists the mandator mapping.</summary>
    /// <param name="roleName">Name of the role.</param>
    /// <param name="delete">if set to <c>true</c> [delete].</param>
    /// <param name="vfmUser">The VFM user.</param>
    /// <param name="clientId">The client identifier.</param>
    public void PersistMandatorMapping(string roleName, bool delete, string vfmUser, int clientId)
    {
      if (!delete)
      {
        using (DataSetRecordSet dr = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT CLIENTID FROM T_Mandant_User WHERE ROLE = @role AND CLIENTID = @mandator",
          new Dictionary<string, object>() { { "mandator", clientId }, { "role", roleName } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            // The mapping is inserted only when the role and client pair is missing. Besides
            // vfmUser, the row records the machine name, the OS user name and a local timestamp of
            // 17 digits: year, month, day, hour (24h), minute, second and millisecond.
            if (!reader.HasRows)
            {
              _context.ExecuteNonQuery(new Statement("INSERT INTO T_Mandant_User (G, CLIENTID, ROLE, UserName, PCName, TimeStemp, PCUserName) VALUES (@guid, @mandator, @role, @vfmuser, @machinename, @dtnow, @username)",
                new Dictionary<string, object>() { { "guid", Guid.NewGuid() }, { "mandator", clientId }, { "role", roleName }, { "vfmuser", vfmUser }, { "machinename", System.Environment.MachineName },
                  { "dtnow", System.DateTime.Now.ToString("yyyyMMddHHmmssfff") }, { "username", System.Environment.UserName } })
                  , true, false, false, 0, 0);
            }
          }
        }
      }
      else
      {
        // The delete needs both role and client to match, so other clients mapped to the same role
        // stay.
        _context.ExecuteNonQuery(new Statement("DELETE FROM T_Mandant_User WHERE ROLE = @role AND CLIENTID = @mandator",
          // mandator instead CLIENTID if call by UpdateMandatorMapping
          new Dictionary<string, object>() { { "mandator", clientId }, { "role", roleName } }), true, false, false, 0, 0);
      }
    }

    /// <summary> Persists the restriction.</summary>
    /// <param name="restriction">The restriction.</param>
    /// <param name="roleName">Name of the role.</param>
    /// <param name="vfmUser">The VFM user.</param>
    /// <param name="apiSession">The API session.</param>
    public void PersistRestriction(UserRestriction restriction, string roleName, string vfmUser, IApiSession apiSession)
    {
      // An empty Id marks a new restriction. A Guid is generated and written to restriction.Id
      // before the insert runs, so the caller sees it even if the insert then fails.
      bool isUpdate = restriction.Id != Guid.Empty;

      if (!isUpdate)
      {
        restriction.Id = Guid.NewGuid();
      }

      string tblname = restriction.TargetTablename;
      // F3 stores the restriction's Filter2Xml value, F2 its target table name and F1 the role
      // name.
      string filter = restriction.Filter2Xml;

      bool isApiCall = apiSession?.SqlExecutionHandle != null;

      Statement stmt;

      if (!isUpdate)
      {
        string sql = "INSERT INTO T_RESTRICT (G, F1, F2, F3, UserName, PCName, TimeStemp, PCUserName, ISANDRESTRICTION) VALUES (@restrid, @roleName, @tblname, @filter, @vfmuser, @machinename, @dtnow, @username, @isandrestriction)";

        Dictionary<string, object> dict = new Dictionary<string, object>()
        {
          { "roleName", roleName },
          { "tblname", tblname },
          { "filter", filter },
          { "vfmuser", vfmUser },
          { "machinename", Environment.MachineName },
          { "dtnow", DateTime.Now.ToString("yyyyMMddHHmmssfff") },
          { "username", Environment.UserName },
          { "isandrestriction", restriction.IsAndRestriction ? 1 : 0 },
          { "restrid", restriction.Id }
        };

        stmt= new Statement(sql, dict);

        if (isApiCall)
        {
          apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
        }
        else
        {
          _context.ExecuteNonQuery(stmt, true, false, false, 0, 0);
        }
      }
      else
      {
        // An update locates the row by G alone and rewrites every column, including the audit
        // stamps. An Id with no matching row updates nothing and inserts nothing.
        string sql = "UPDATE T_RESTRICT set F1 = @roleName, F2= @tblname, F3= @filter, UserName= @vfmuser, PCName= @machinename, TimeStemp= @dtnow, PCUserName= @username, ISANDRESTRICTION= @isandrestriction WHERE G = @restrid";

        Dictionary<string, object> dict1 = new Dictionary<string, object>()
        {
          { "roleName", roleName },
          { "tblname", tblname },
          { "filter", filter },
          { "vfmuser", vfmUser },
          { "machinename", Environment.MachineName },
          { "dtnow", DateTime.Now.ToString("yyyyMMddHHmmssfff") },
          { "username", Environment.UserName },
          { "isandrestriction", restriction.IsAndRestriction ? 1 : 0 },
          { "restrid", restriction.Id }
        };

        stmt= new Statement(sql, dict1);

        if (isApiCall)
        {
          apiSession.SqlExecutionHandle.ExecuteNonQuery(stmt, 0, 0);
        }
        else
        {
          _context.ExecuteNonQuery(stmt, true, false, false, 0, 0);
        }
      }
    }

    /// <summary> Deletes all obsolete restrictions.</summary>
    /// <param name="roleName">current role name</param>
    /// <param name="restrictionList">restriction IDs of current role</param>
    public void DeleteObsoleteRestrictions(string roleName, List<UserRestriction> restrictionList)
    {
      using (DataSetRecordSet dr = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G FROM T_RESTRICT WHERE F1 = @roleName"
        , new Dictionary<string, object>() { { "roleName", roleName } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            // Compares the string forms of the Guids; each stored restriction of the role whose G
            // is not among the list's Ids is deleted. An empty list deletes all of the role's
            // restrictions. The reader works on an in-memory table, so deleting inside the loop
            // does not disturb it.
            if (!restrictionList.Exists(elem => elem.Id.ToString() == reader["G"].ToString()))
            {
              _context.ExecuteNonQuery(new Statement("DELETE FROM T_RESTRICT WHERE G = @restrid", new Dictionary<string, object>() { { "restrid", new Guid(reader["G"].ToString()) } }), true, false, false, 0, 0);
            }
          }
        }
      }
    }

    /// <summary> Renames the user.</summary>
    /// <param name="user">The user.</param>
    /// <param name="newUsername">The new username.</param>
    /// <param name="options">current user session options</param>
    public void RenameUser(User user, string newUsername, string installId, RestrictionSet options, string userId, int mandantId)
    {
      // Sets both USERID and F1 to the new name on the row whose USERID is the old name; the user
      // object itself is not changed.
      _context.ExecuteNonQuery(new Statement("UPDATE T_OBJ26 SET USERID = @newuser, F1 = @newuser WHERE USERID = @username",
        new Dictionary<string, object>()
        {
          { "newuser", newUsername },
          { "username", user.Username }
        }), true, false, false, 0, 0);
    }

    /// <summary> Renames the domain user.</summary>
    /// <param name="userIdRename">The user id rename.</param>
    /// <param name="newDomainUserName">New name of the domain user.</param>
    /// <param name="restrictionOptions">The options.</param>
    public void RenameDomainUser(Guid userIdRename, string newDomainUserName, string installId, RestrictionSet restrictionOptions, int mandantId, string userId)
    {
      // Only ACCDOM changes, on the row found by the user's Guid.
      _context.ExecuteNonQuery(new Statement("UPDATE T_OBJ26 SET ACCDOM = @newdomuser WHERE G = @guid",
        new Dictionary<string, object>()
        {
          { "guid", userIdRename },
          { "newdomuser", newDomainUserName }
        }), true, false, false, 0, 0);
    }

    /// <summary> Resets the password.</summary>
    /// <param name="userName">The user name.</param>
    public void ResetPassword(string userName, string installId)
    {
      // Overwrites PASSWD with the empty string literal written in the SQL for the matching
      // USERID; PWCHANGEDATE is left as it was.
      _context.ExecuteNonQuery(new Statement("UPDATE T_OBJ26 SET PASSWD = '' WHERE USERID = @userid",
        new Dictionary<string, object>() { { "userid", userName } }), true, false, false, 0, 0);
    }


    /// <summary> Changes the password.</summary>
    /// <param name="userName">The user identifier.</param>
    /// <param name="newPw">The new pw.</param>
    /// <param name="useUserId">Indicates whether the user id (true) or the login (false) is used.</param>
    public void ChangePassword(string userName, string newPw, string installId, bool useUserId)
    {
      // The column name comes from one of two fixed literals, USERID or LOGIN, so the matched
      // value is always bound as a parameter. PWCHANGEDATE is set in UTC, unlike the local-time
      // audit stamps elsewhere in this class.
      string query = "UPDATE T_OBJ26 SET PASSWD = @pw, PWCHANGEDATE = @pwchangedate WHERE " + (useUserId ? "USERID" : "LOGIN") + " = @userid";

      _context.ExecuteNonQuery(new Statement(query,
        new Dictionary<string, object>() { { "userid", userName }, { "pw", newPw }, { "pwchangedate", DateTime.UtcNow } }), true, false, false, 0, 0);
    }

    /// <summary> Copies the user.</summary>
    /// <param name="origUser">The orig user.</param>
    /// <param name="username">The username.</param>
    /// <param name="pwHash">The pw hash.</param>
    /// <param name="vfmUsername">The current user</param>
    /// <param name="restrictionOptions">The restriction options.</param>
    public User CopyUser(User origUser, string username, string pwHash, string vfmUsername, string installId, int mandantId, RestrictionSet restrictionOptions, string userId)
    {
      // The copy takes DefPath and UserType from origUser and uses username as its login name.
      // Locale is copied only when origUser has a non-empty one.
      User user = new User(username) { DefPath = origUser.DefPath, UserType = origUser.UserType, LoginName = username };

      if (!string.IsNullOrEmpty(origUser.Locale))
        user.Locale = origUser.Locale;

      // Runs on the pool. If a user with this name already exists, PersistUser updates that row
      // instead of inserting a new one.
      PersistUser(user, pwHash, installId, mandantId, restrictionOptions, userId, null);

      // userid neu ermitteln
      using (DataSetRecordSet dr = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT G FROM T_OBJ26 WHERE USERID = @userid",
        new Dictionary<string, object>() { { "userid", username } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            // Reading the Guid back covers both the insert and the update case of PersistUser.
            user.UserId = new Guid(reader["G"].ToString());
          }
        }
      }

      // Kept because user is replaced by a new object below.
      Guid userid = user.UserId;

      // copy roles
      using (DataSetRecordSet dr = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT RoleID FROM T_UserRole WHERE UserID = @userid",
        new Dictionary<string, object>() { { "userid", origUser.UserId } }), true, false, 0))
      {
        using (System.Data.DataTableReader reader = dr.CreateDataReader())
        {
          while (reader.Read())
          {
            // Each role link of origUser is copied to the new Guid, with the link row's key
            // generated by the database.
            _context.ExecuteNonQuery(new Statement("INSERT INTO T_UserRole (G,UserID, RoleID) VALUES (newid(),@userid, @roleid)",
              new Dictionary<string, object>() { { "userid", user.UserId }, { "roleid", new Guid(reader["RoleID"].ToString()) } }), true, false, false, 0, 0);
          }
        }
      }

      // The returned object is freshly built: it carries the reread Guid and origUser's Locale as
      // it is, including an empty one.
      user = new User(username)
      {
        UserId = userid,
        DefPath = origUser.DefPath,
        UserType = origUser.UserType,
        Locale = origUser.Locale,
        LoginName = username
      };

      return user;
    }

    /// <summary> Copies the role.</summary>
    /// <param name="origRoleName">Original name of the role.</param>
    /// <param name="rolename">The rolename.</param>
    /// <param name="vfmUsername">The VFM username.</param>
    /// <param name="envusername">The envusername.</param>
    public Role CopyRole(string origRoleName, string rolename, string vfmUsername, string installId, string machineName, string envusername)
    {
      try
      {
        // Copies the tree named origRoleName. The self join counts, for each node, how many nodes
        // of the same tree enclose its lft, itself included, which is its depth. Rows come back
        // ordered by lft, so the root is read first.
        using (DataSetRecordSet dr =
          _context.ExecuteQuery<DataSetRecordSet>(
            new Statement(
              "SELECT role1.name, COUNT(role2.Name) AS lvl, role1.G, role1.lft, role1.rgt, role1.ICON, role1.STARTDATE, role1.ENDDATE " +
              "FROM T_Role role1 INNER JOIN T_Role role2 " +
              "ON (role1.roletree = role2.roletree AND  role1.lft BETWEEN role2.lft AND role2.rgt) " +
              "WHERE role1.roletree = @roletree GROUP BY role1.Name, role1.G, role1.lft, role1.rgt, role1.ICON, role1.STARTDATE, role1.ENDDATE order by role1.lft, COUNT(role2.Name)",
              new Dictionary<string, object>() { { "roletree", origRoleName } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            int i = 0;

            while (reader.Read())
            {
              // Bounds are copied unchanged into the new tree, so its shape is kept; only the
              // first row, the root, is renamed to rolename. A NULL icon becomes "user_group".
              // Example: tree A with root A 1..4 and child B 2..3, copied as X, gives X 1..4 and B
              // 2..3, both with RoleTree X.
              _context.ExecuteNonQuery(new Statement("INSERT INTO T_Role (G, Name, RoleTree, lft, rgt, icon) VALUES (@roleid, @role, @roletree, @lft, @rgt, @icon)",
                new Dictionary<string, object>()
                {
                  { "roleid", Guid.NewGuid() },
                  { "role", (i == 0 ? rolename : reader["name"].ToString()) },
                  { "roletree", rolename },
                  { "lft", Convert.ToInt32(reader["lft"]) },
                  { "rgt", Convert.ToInt32(reader["rgt"]) },
                  { "icon", (reader["icon"] == DBNull.Value) ? "user_group" : reader["icon"].ToString() }
                }), true, false, false, 0, 0);
              i++;
            }
          }
        }

        // copy table right
        using (DataSetRecordSet dr =
          _context.ExecuteQuery<DataSetRecordSet>(
            new Statement(
              "SELECT T_TableRight.TableRight, T_TableRight.TableNo FROM T_TableRight INNER JOIN T_TableRightRole "
                        + "ON T_TableRight.G = T_TableRightRole.RightID WHERE T_TableRightRole.Role = @role",
              new Dictionary<string, object>() { { "role", origRoleName } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            while (reader.Read())
            {
              // Each table right gets a new Guid and is linked to rolename, so the copy's rights
              // can change without touching the original's. Field rights are not part of this
              // copy.
              Guid newRightId = Guid.NewGuid();

              _context.ExecuteNonQuery(
                new Statement("INSERT INTO T_TableRight (G, TableRight, TableNo) VALUES (@rightid, @tblright, @tblno)",
                  new Dictionary<string, object>()
                  {
                    { "rightId", newRightId },
                    { "tblright", Convert.ToInt32(reader["TableRight"]) },
                    { "tblno", Convert.ToInt32(reader["TableNo"]) }
                  }), true, false, false, 0, 0);

              _context.ExecuteNonQuery(
                new Statement(
                  "INSERT INTO T_TableRightRole (G, RightID, Role) VALUES (newid(), @rightid, @role)",
                  new Dictionary<string, object>() { { "rightid", newRightId }, { "role", rolename } }), true, false, false, 0, 0);
            }
          }
        }

        // copy global right
        using (
          DataSetRecordSet dr =
            _context.ExecuteQuery<DataSetRecordSet>(
              new Statement(
                "SELECT T_GlobalRight.GlobalRight FROM T_GlobalRightRole INNER JOIN T_GlobalRight ON "
                        + "T_GlobalRightRole.RightID = T_GlobalRight.G WHERE T_GlobalRightRole.Role = @role",
                new Dictionary<string, object>() { { "role", origRoleName } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            while (reader.Read())
            {
              // Global rights are copied as stored, encoded string included, each under a new Guid
              // and link.
              Guid newRightId = Guid.NewGuid();

              _context.ExecuteNonQuery(
                new Statement("INSERT INTO T_GlobalRight (G, GlobalRight) VALUES (@rightid, @gblright)",
                  new Dictionary<string, object>()
                  {
                 {"rightid",newRightId},
                 {"gblright",reader["GlobalRight"].ToString()}
                  }), true, false, false, 0, 0);

              _context.ExecuteNonQuery(
                new Statement(
                  "INSERT INTO T_GlobalRightRole (G, RightID, Role) VALUES (newid(), @rightid, @role)",
                  new Dictionary<string, object>() { { "rightid", newRightId }, { "role", rolename } }), true, false, false, 0, 0);
            }
          }
        }

        // copy mandator mapping
        using (
          DataSetRecordSet dr =
            _context.ExecuteQuery<DataSetRecordSet>(
              new Statement("SELECT CLIENTID FROM T_MANDANT_User WHERE ROLE = @role",
                new Dictionary<string, object>() { { "role", origRoleName } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            while (reader.Read())
            {
              // Client mappings go through PersistMandatorMapping, which skips pairs that already
              // exist.
              PersistMandatorMapping(rolename, false, vfmUsername, Convert.ToInt32(reader["CLIENTID"]));
            }
          }
        }

        // copy restrictions
        using (
          DataSetRecordSet dr =
            _context.ExecuteQuery<DataSetRecordSet>(
              new Statement("SELECT F2, F3, ISANDRESTRICTION FROM T_RESTRICT WHERE F1 = @role",
                new Dictionary<string, object>() { { "role", origRoleName } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            while (reader.Read())
            {
              // Restrictions are copied under new Guids. The audit columns take the machineName
              // and envusername arguments rather than the process environment, and a NULL
              // ISANDRESTRICTION becomes 0.
              _context.ExecuteNonQuery(
                new Statement(
                  "INSERT INTO T_RESTRICT (G, F1, F2, F3, UserName, PCName, TimeStemp, PCUserName, ISANDRESTRICTION) VALUES (@restrid, @roleName, @tblname, @filter, @vfmuser, @machinename, @dtnow, @username, @isandrestriction)",
                  new Dictionary<string, object>()
                  {
                    { "roleName", rolename },
                    { "tblname", reader["F2"].ToString() },
                    { "filter", reader["F3"].ToString() },
                    { "vfmuser", vfmUsername },
                    { "machinename", machineName },
                    { "dtnow", DateTime.Now.ToString("yyyyMMddHHmmssfff") },
                    { "username", envusername },
                    { "isandrestriction", reader.IsDBNull(reader.GetOrdinal("ISANDRESTRICTION"))?0:Convert.ToInt32(reader["ISANDRESTRICTION"]) },
                    { "restrid", Guid.NewGuid() }
                  }), true, false, false, 0, 0);
            }
          }
        }

        VfmFactory ft = VfmFactoryPool.Instance.Get(installId);

        // The factory and the pooled Role object for the new name are fetched only after all rows
        // have been written.
        Role origRole = RolePool.Instance.Get(new RoleKey(installId, rolename));

        using (
          DataSetRecordSet dr =
            _context.ExecuteQuery<DataSetRecordSet>(
              new Statement("SELECT G, ICON FROM T_Role WHERE Name = @role and RoleTree = @role",
                new Dictionary<string, object>() { { "role", rolename } }), true, false, 0))
        {
          using (System.Data.DataTableReader reader = dr.CreateDataReader())
          {
            while (reader.Read())
            {
              // Guid and icon come from the copy's root row, where Name and RoleTree both equal
              // rolename; a NULL icon again becomes "user_group".
              origRole.RoleId = new Guid(reader["G"].ToString());
              origRole.Icon = (reader["icon"] == DBNull.Value) ? "user_group" : reader["icon"].ToString();
            }
          }
        }

        origRole.RoleTree = rolename;

        // After BuildUpSubRoles runs, IsMulti is set only when SubRoleList is a RoleList that
        // reports at least one item.
        ft.BuildUpSubRoles(origRole, null);

        // role besitzt Subroles ?
        RoleList rl = origRole.SubRoleList as RoleList;
        if (rl != null && rl.CountItemsInRoleList() != 0)
        {
          origRole.IsMulti = true;
        }

        return origRole;
      }
      catch (Exception ex)
      {
        // Any failure during the copy is logged and reported to the caller as null.
        LogWrapper.Write("Error at copy role " + ex.Message);

        return null;
      }
    }

    /// <summary> Renames the role.</summary>
    /// <param name="oldRolename">The old rolename.</param>
    /// <param name="rolename">The rolename.</param>
    public void RenameRole(string oldRolename, string rolename)
    {
      // Renames every reference to the old name in turn: right links, tree identifiers, node names
      // in all trees, client mappings and restrictions. Each update runs separately on the pool.
      _context.ExecuteNonQuery(new Statement("UPDATE T_GlobalRightRole SET Role = @role WHERE Role = @oldrole",
        new Dictionary<string, object>() { { "role", rolename }, { "oldrole", oldRolename } }), true, false, false, 0, 0);
      _context.ExecuteNonQuery(new Statement("UPDATE T_TableRightRole SET Role = @role WHERE Role = @oldrole",
        new Dictionary<string, object>() { { "role", rolename }, { "oldrole", oldRolename } }), true, false, false, 0, 0);
      _context.ExecuteNonQuery(new Statement("UPDATE T_FIELDRIGHTROLE SET Role = @role WHERE Role = @oldrole",
        new Dictionary<string, object>() { { "role", rolename }, { "oldrole", oldRolename } }), true, false, false, 0, 0);
      // RoleTree and Name are updated separately. The old root row, where both equal the old name,
      // changes in both columns, while occurrences nested in other trees change only Name.
      _context.ExecuteNonQuery(new Statement("UPDATE T_Role SET RoleTree = @role WHERE RoleTree = @oldrole",
        new Dictionary<string, object>() { { "role", rolename }, { "oldrole", oldRolename } }), true, false, false, 0, 0);
      _context.ExecuteNonQuery(new Statement("UPDATE T_Role SET Name = @role WHERE Name = @oldrole",
        new Dictionary<string, object>() { { "role", rolename }, { "oldrole", oldRolename } }), true, false, false, 0, 0);
      _context.ExecuteNonQuery(new Statement("UPDATE T_MANDANT_USER SET ROLE = @role WHERE ROLE = @oldrole",
        new Dictionary<string, object>() { { "role", rolename }, { "oldrole", oldRolename } }), true, false, false, 0, 0);
      _context.ExecuteNonQuery(new Statement("UPDATE T_RESTRICT SET f1 = @role WHERE f1 = @oldrole",
        new Dictionary<string, object>() { { "role", rolename }, { "oldrole", oldRolename } }), true, false, false, 0, 0);
    }

    /// <summary> Sets the restriction status.</summary>
    /// <param name="isChecked">if set to <c>true</c> [is checked].</param>
    /// <param name="vfmUser">The VFM user.</param>
    public void SetRestrictionStatus(bool isChecked, string vfmUser)
    {
      // T_MasterInit is handled as a single setting. The first call inserts a row with audit
      // columns, and later calls overwrite F1 in every row. The flag is stored as 1 or 0.
      using (DataSetRecordSet ds = _context.ExecuteQuery<DataSetRecordSet>(new Statement("SELECT F1 FROM T_MasterInit"), true, false, 0))
      {
        using (System.Data.DataTableReader reader = ds.CreateDataReader())
        {
          if (!reader.HasRows)
          {
            _context.ExecuteNonQuery(new Statement("INSERT INTO T_MasterInit (F1, UserName, PCName, TimeStemp, PCUserName) VALUES (@ischecked, @vfmuser, @machinename, @dtnow, @username)",
              new Dictionary<string, object>() {
              { "ischecked", Convert.ToInt32(isChecked) },
              { "vfmuser", vfmUser },
              { "machinename", System.Environment.MachineName },
              { "dtnow", DateTime.Now.ToString("yyyyMMddHHmmssfff") },
              { "username", System.Environment.UserName } }), true, false, false, 0, 0);
          }
          else
          {
            _context.ExecuteNonQuery(new Statement("UPDATE T_MasterInit SET F1 = @ischecked",
              new Dictionary<string, object>() { { "ischecked", Convert.ToInt32(isChecked) } }), true, false, false, 0, 0);
          }
        }
      }
    }

    /// <summary> Sets the personal functional group of the specified role.</summary>
    /// <param name="roleName">The rolename.</param>
    /// <param name="isPersFunctionGroup">if set to <c>true</c> [is personal functional group].</param>
    /// <param name="installId">The install id.</param>
    /// <param name="tblNoPers">The table number persistence.</param>
    public void SetPersonalFunctionGroup(string roleName, bool isPersFunctionGroup, string installId, int tblNoPers, int mandantId, string userId)
    {
      // update T_role
      _context.ExecuteNonQuery(new Statement("UPDATE T_Role SET PERS_FUNCTIONALGROUP = @persFunctionGroup WHERE NAME = @rolename AND ROLETREE = @rolename",
        new Dictionary<string, object>() { { "persFunctionGroup", isPersFunctionGroup }, { "rolename", roleName } }), true, false, false, 0, 0);
    }

    /// <summary> Resets the personal functional group.</summary>
    /// <param name="roleName">The rolename.</param>
    /// <param name="isPersFunctionGroup">if set to <c>true</c> [is personal functional group].</param>
    public void ResetPersonalFunctionGroup(string roleName, bool isPersFunctionGroup)
    {
      // update T_role
      _context.ExecuteNonQuery(new Statement("UPDATE T_Role SET PERS_FUNCTIONALGROUP = @persFunctionGroup WHERE NAME = @rolename AND ROLETREE = @rolename",
        new Dictionary<string, object>() { { "persFunctionGroup", isPersFunctionGroup }, { "rolename", roleName } }), true, false, false, 0, 0);
    }

    /// <summary> Updates the personal functional group.</summary>
    /// <param name="role">The role.</param>
    public void UpdatePersonalFunctionGroup(Role role, string installId, int tblNoPers)
    {
      // update T_role
      _context.ExecuteNonQuery(new Statement("UPDATE T_Role SET PERS_FUNCTIONALGROUP = @persFunctionGroup WHERE NAME = @rolename AND ROLETREE = @rolename",
        new Dictionary<string, object>() { { "persFunctionGroup", role.IsPersFunctionalGroup }, { "rolename", role.Name } }), true, false, false, 0, 0);
    }

    /// <summary> Updates the role icon.</summary>
    /// <param name="role">The role.</param>
    /// <param name="iconName">Name of the icon.</param>
    public void UpdateRoleIcon(Role role, string installId, string iconName)
    {
      // update T_role
      _context.ExecuteNonQuery(new Statement("UPDATE T_Role SET ICON = @icon WHERE NAME = @rolename AND ROLETREE = @rolename",
        new Dictionary<string, object>() { { "icon", role.Icon }, { "rolename", role.Name } }), true, false, false, 0, 0);
    }

    /// <summary> Adds the personal (functional group).</summary>
    /// <param name="roleName">The rolename.</param>
    /// <param name="persFunctionGroupDesc">The pers functional group desc.</param>
    /// <param name="restrictionOptions">The options.</param>
    /// <param name="standardTerms">The standard terms.</param>
    public void AddPersonalFunctionGroup(string roleName, string persFunctionGroupDesc, string installId, int mandantId, string[] standardTerms, RestrictionSet restrictionOptions, string userId)
    {
      Guid guid = Guid.NewGuid();

      // The target table and an optional extra column come from the definition returned by
      // DefUtils.DefDb. Only DbTable and the column name of the FKenns.W field are spliced into
      // the SQL text; the values stay parameters.
      var db = DefUtils.DefDb(126);

      var spersProfileId = (db.FieldsFId(FKenns.W) != null ? (", " + db.FieldsFId(FKenns.W).ColumnName) : "");
      // When that column exists it also receives @userid, the role name, so the column list and
      // the value list grow together.
      string t = (spersProfileId != "" ? ", @userid" : "");

      // roleName is stored in both USERID and LOGIN, persFunctionGroupDesc in ACCTYPE and
      // mandantId in M. The generated Guid is not returned to the caller.
      _context.ExecuteNonQuery(new Statement("INSERT INTO " + db.DbTable +
        " (G, M, USERID, LOGIN, ACCTYPE " + spersProfileId + ") VALUES (@guid, @mandant, @userid, @userid, @acctype " + t + ")",
        new Dictionary<string, object>() { { "guid", guid }, { "userid", roleName },
           { "acctype", persFunctionGroupDesc }, {"mandant",mandantId} }), true, false, false, 0, 0);
    }

    /// <summary> Saves the role start date.</summary>
    /// <param name="role">The role.</param>
    /// <param name="startDate">The start date.</param>
    /// <param name="installId">The install id.</param>
    public void SaveRoleStartDate(Role role, DateTime startDate, string installId)
    {
      DateTime? paramDate = startDate;

      // DateTime.MinValue stands for no date and is passed as null instead.
      if (startDate == DateTime.MinValue)
        paramDate = null;

      // Only the tree's root row, where Name and RoleTree both equal role.Name, gets the start
      // date.
      _context.ExecuteNonQuery(new Statement("UPDATE T_Role SET STARTDATE = @startdate WHERE NAME = @rolename AND ROLETREE = @rolename",
        new Dictionary<string, object>() { { "startdate", paramDate }, { "rolename", role.Name } }), true, false, false, 0, 0);
    }

    /// <summary> Saves the role end date.</summary>
    /// <param name="role">The role.</param>
    /// <param name="endDate">The end date.</param>
    /// <param name="installId">The install id.</param>
    public void SaveRoleEndDate(Role role, DateTime endDate, string installId)
    {
      DateTime? paramDate = endDate;

      // As for the start date, DateTime.MinValue is passed as null.
      if (endDate == DateTime.MinValue)
        paramDate = null;

      // Only the root row of the role's own tree is updated; occurrences nested in other trees
      // keep their ENDDATE.
      _context.ExecuteNonQuery(new Statement("UPDATE T_Role SET ENDDATE = @enddate WHERE NAME = @rolename AND ROLETREE = @rolename",
        new Dictionary<string, object>() { { "enddate", paramDate }, { "rolename", role.Name } }), true, false, false, 0, 0);
    }

    /// <summary> Saves the role password policy.</summary>
    /// <param name="role">The role.</param>
    /// <param name="passwordPolicy">if set to <c>true</c> [password policy].</param>
    /// <param name="installId">The install id.</param>
    public void SaveRolePasswordPolicy(Role role, bool passwordPolicy, string installId)
    {
      // The policy flag is written to the root row of the role's own tree only, matched by Name
      // and RoleTree both equal to role.Name.
      _context.ExecuteNonQuery(new Statement("UPDATE T_Role SET PWPOLICY = @pwpolocy WHERE NAME = @rolename AND ROLETREE = @rolename",
        new Dictionary<string, object>() { { "pwpolocy", passwordPolicy }, { "rolename", role.Name } }), true, false, false, 0, 0);
    }
    #endregion Public Methods

    #endregion Methods
  }
}
