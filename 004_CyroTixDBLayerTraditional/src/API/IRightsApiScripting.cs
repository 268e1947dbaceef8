using ZalroNor;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Context;
using ZalneVio.Common;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Framework.Session;
using CyroTix.Process.Lib.Language.Impl;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.Consts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// Api for Rights directly in the database
    /// </summary>
    [APIModule("RightsApi", "Right API")]
    public interface IRightsApiScripting
    {
        #region UserRoles

        /// <summary>
        /// Looks up if user has roll
        /// </summary>
        /// <param name="env">Context.</param>
        /// <param name="roleName">UserRole to check for</param>
        /// <param name="userId">Optional UserId</param>
        /// <returns>True if user has role</returns>
        [ApiFunction(DisplayName = "HasUserRole", ReturnDescription = "True if user has role", Description = "Returns true if a user posses a given roll",
            DescriptionDe = "Prüft, ob der aktuelle Benutzer der angegebenen Benutzerrolle zugeordnet ist.",
            ReturnDescriptionDe = "True, wenn der aktuelle Benutzer der Benutzerrolle zugeordnet ist.")]
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Client, Categories = new[] { "Basics.Rights" })]
        bool HasUserRole(IAppContext env,
            [ArgInfo("roleName", "Name of the role", "Benutzerrolle", "VFMAPI_RoleSelector")]string roleName,
            [ArgInfo("userid", "UserId", "UserId"), DefaultContextSource(typeof(string), null)]string userId = null);

        /// <summary>
        /// List of all roles of user
        /// </summary>
        /// <param name="env">Context.</param>
        /// <param name="userId">Optional UserId</param>
        /// <returns>List of user roles.</returns>
        [ApiFunction(DisplayName = "RolesForUser", ReturnDescription = "List of user roles.", Description = "Gets a list of all roles of a user in the current context",
            DescriptionDe = "Erstellt eine Liste der Benutzerrollen des aktuellen Benutzers.",
            ReturnDescriptionDe = "Liste der Benutzerrollen des aktuellen Benutzers.")]
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Client, Categories = new[] { "Basics.Rights" })]
        IList<string> GetRolesForUser(IAppContext env,
            [ArgInfo("userid", "UserId", "UserId"), DefaultContextSource(typeof(string), null)]string userId = null);

        /// <summary>
        /// Lists all user roles
        /// </summary>
        /// <param name="env">Context.</param>
        /// <returns>Returns <see cref="List{T}"/> of all roles. </returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "GetRoleList", ReturnDescription = "List of user roles.", Description = "Gets a list of all roles",
            DescriptionDe = "Erstellt eine Liste der Benutzerrollen.",
            ReturnDescriptionDe = "Liste aller Benutzerrollen.")]
        IList<string> GetRoleList(IAppContext env);


        /// <summary>
        /// Checks if a role exists.
        /// </summary>
        /// <param name="env">Context.</param>
        /// <param name="role">Role to check for.</param>
        /// <returns>True if the role exists.</returns>
        [ApiFunction(DisplayName = "ExistsRole", ReturnDescription = "Returns true if the given role exists.", Description = "Returns true if the given role exists",
            DescriptionDe = "Gibt an ob die angegebene Rolle existiert.",
            ReturnDescriptionDe = "True, wenn die angegebene Rolle existiert.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool ExistsRole(IAppContext env, [ArgInfo("role", "role", "")]string role);

        /// <summary>
        /// Changes the password of a user
        /// </summary>
        /// <param name="env">Context.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="oldPw">The old password.</param>
        /// <param name="newPw">The new password.</param>
        /// <param name="newPwConfirm">The confirmation of the new password.</param>
        /// <returns>Status and message as a json string.</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "ChangeUserPassword", ReturnDescription = "Returns the key/value pair status und message as a json string", ReturnDescriptionDe = "Gibt das Key/Value Pair status und message als Json String zurück",
            Description = "Changes password of current user", DescriptionDe = "Ändert das Passwort des aktuellen Anwenders.")]
        string ChangeUserPassword(IAppContext env,
            [ArgInfo("userId", "User Id", "")]string userId,
            [ArgInfo("oldPw", "old password", "")]string oldPw,
            [ArgInfo("newPw", "new password", "")]string newPw,
            [ArgInfo("newPw", "new password confirmation", "")]string newPwConfirm);

        /// <summary>
        /// assign a role
        /// </summary>
        /// <param name="env">The current app context.</param>
        /// <param name="roleName">Role to assign</param>
        /// <param name="userId">The UserId to assign the role to.</param>
        /// <returns>Returns true on success.</returns>
        [ApiFunction(DisplayName = "AssignRoleToUser", ReturnDescription = "True, falls Zuordnung erfolgreich.", ReturnDescriptionDe = "True, falls Zuordnung erfolgreich",
            Description = "Assigns a role", DescriptionDe = "Ordnet dem Benutzer eine Rolle zu.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool AssignRoleToUser(IAppContext env,
            [ArgInfo("rolename", "Rollenname", "Rollenname")]string roleName,
            [ArgInfo("userid", "UserId", "UserId")]string userId);

        /// <summary>
        /// create the users standard role
        /// </summary>
        /// <param name="env">The current app context.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="mandantId">Mandantenid</param>
        /// <returns>Returns true on success.</returns>
        [ApiFunction(DisplayName = "CreateUserStandardRole", ReturnDescription = "True, if successfull.", ReturnDescriptionDe = "True, wenn erfolgreich.",
            Description = "Creates the users standard role", DescriptionDe = "Fügt dem angegebenen Benutzer die Standard Benutzerrolle hinzu.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool CreateUserStandardRole(IAppContext env,
            [ArgInfo("userId", "User Id", "Benutzer, der der Standard Benutzerrolle zugewiesen werden soll.")]string userId,
            [ArgInfo("mandantId", "the current mandator", "MandantenId", IsOptional = true), DefaultContextSource(typeof(int), -1)]int mandantId);

        /// <summary>
        /// Adds a role to wave.
        /// </summary>
        /// <param name="env">Context.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>True if operation was successfull.</returns>
        [ApiFunction(DisplayName = "AddRole", ReturnDescription = "True, falls Erstellung erfolgreich.", ReturnDescriptionDe = "True, falls Erstellung erfolgreich",
            Description = "Creates a new role", DescriptionDe = "Erstellt eine neue Rolle.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool AddRole(IAppContext env, [ArgInfo("role name", "Rollenname", "Rollenname")]string roleName);

        /// <summary>
        /// create user restriction
        /// </summary>
        /// <param name="env">The current app context.</param>
        /// <param name="roleName">name of the role the restriction belongs to</param>
        /// <param name="tblNo">defno of the table the restriction belongs to</param>
        /// <param name="fId">FId of field</param>
        /// <param name="filtervalue">restriction value</param>
        /// <param name="filterOperator">operator</param>
        [ApiFunction(DisplayName = "CreateUserRestriction", ReturnDescription = "True, falls Erstellung erfolgreich.", ReturnDescriptionDe = "True, falls Erstellung erfolgreich",
            Description = "Creates a user restriction", DescriptionDe = "Erstellt eine Benutzer Restriktion.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool CreateUserRestriction(IAppContext env,
            [ArgInfo("role name", "Rollenname", "Rollenname")]string roleName,
            [ArgInfo("deffileno", "table number", "Tabellennummer", "VFMAPI_SelectTblNo")]int tblNo,
            [ArgInfo("fid", "Field ID", "Feld ID", "VFMAPI_SelectFId")]int fId,
            [ArgInfo("restrictionvalue", "restriction value", "Restriktionsbegriff")]string filtervalue,
            [ArgInfo("operator", "operator", "Operator")]string filterOperator);

        /// <summary>
        /// Removes a role from wave
        /// </summary>
        /// <param name="env">Context.</param>
        /// <param name="roleName">Name of the role to delete.</param>
        /// <param name="userId">UserId</param>
        /// <returns>True if successfull.</returns>
        [ApiFunction(DisplayName = "RemoveRoleFromUser", ReturnDescription = "True, if removal was successfull.", ReturnDescriptionDe = "True, falls Entfernung erfolgreich.",
            Description = "Removes a role from user", DescriptionDe = "Entfernt eine Rolle vom Anwender.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool RemoveRoleFromUser(IAppContext env,
            [ArgInfo("rolename", "Rollenname", "Rollenname")]string roleName,
            [ArgInfo("userid", "UserId", "UserId")]string userId);

        /// <summary>
        /// Deletes a role in wave
        /// </summary>
        /// <param name="env">Context.</param>
        /// <param name="roleName">Name of the role to delete.</param>
        /// <returns>True if role was deleted.</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "DeleteRole", ReturnDescription = "True, if deletion was successfull.", ReturnDescriptionDe = "True, falls Löschung erfolgreich.",
            Description = "Deletes a role", DescriptionDe = "Löscht eine Rolle.")]
        bool DeleteRole(IAppContext env, [ArgInfo("role name", "Rollenname", "Rollenname")]string roleName);

        /// <summary>
        /// Removes a drestriction
        /// </summary>
        /// <param name="env">Context.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="tblNo">Tablenumber of the restriction.</param>
        /// <param name="fId">Field id of the restriction.</param>
        /// <param name="filtervalue">Value of the restriction.</param>
        /// <param name="filterOperator">Operator of the restriction</param>
        /// <returns>True if restriction was deleted.</returns>
        [ApiFunction(DisplayName = "DeleteUserRestriction", ReturnDescription = "True, if deletion was successfull.", ReturnDescriptionDe = "True, falls Löschung erfolgreich.",
            Description = "Deletes a restriction", DescriptionDe = "Löscht eine Restriktion.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool DeleteUserRestriction(IAppContext env,
            [ArgInfo("role name", "Rollenname", "Rollenname")]string roleName,
            [ArgInfo("deffileno", "table number", "Tabellennummer", "VFMAPI_SelectTblNo")]int tblNo,
            [ArgInfo("fid", "Field ID", "Feld ID", "VFMAPI_SelectFId")]int fId,
            [ArgInfo("restrictionvalue", "restriction value", "Restriktionsbegriff")]string filtervalue,
            [ArgInfo("operator", "operator", "Operator")]string filterOperator);

        #endregion UserRoles

        #region CreateUser

        /// <summary>
        /// Creates a user
        /// </summary>
        /// <param name="env">current AppContext</param>
        /// <param name="userId">the username for the new user</param>
        /// <param name="userName">the login name for the new user</param>
        /// <param name="password">the password for the new user</param>
        /// <param name="mandantId">the current mandator</param>
        /// <param name="isPasswordHashed">Is the password already encrypted or plain text?</param>
        /// <returns>True if user does not exist and has been created</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "CreateUser", ReturnDescription = "True if user is created.", ReturnDescriptionDe = "True, wenn der Benutzer angelegt werden konnte.",
            Description = "Creates a user that can log into wave", DescriptionDe = "Erstellt einen neuen lanrono Benutzer.")]
        bool CreateUser(IAppContext env, string userName, string userId, string password,
            [ArgInfo("mandantId", "the current mandator", "MandantenId", IsOptional = true), DefaultContextSource(typeof(int), -1)]int mandantId,
            [ArgInfo("isPasswordHashed", "Is the password already encrypted or plain text?", "Liegt das Passwort bereits verschlüsselt oder als Klartext vor?", IsOptional = true), DefaultContextSource(typeof(bool), false)]bool isPasswordHashed);

        /// <summary>
        /// Deletes a user
        /// </summary>
        /// <param name="env">app context</param>
        /// <param name="userId">user</param>
        /// <returns>True if successful, false if not</returns>
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "DeleteUser", ReturnDescription = "True if user is deleted", ReturnDescriptionDe = "True, wenn der Benutzer gelöscht wurde.",
            Description = "Deletes a user in wave", DescriptionDe = "Löscht den angegebenen lanrono Benutzer.")]
        bool DeleteUser(IAppContext env, string userId);

        /// <summary>
        /// Completes the user creation process
        /// </summary>
        /// <param name="env">The app context.</param>
        /// <returns>True if user is created.</returns>
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "CompleteUserCreation", ReturnDescription = "True, if successfull", ReturnDescriptionDe = "True, wenn erfolgreich.",
            Description = "Completes the user creation process", DescriptionDe = "Ordnet dem Benutzer eine Standardrolle zu.")]
        bool CompleteUserCreation(IAppContext env);

        /// <summary>
        /// Clears the rights cache
        /// </summary>
        /// <param name="env">The app context.</param>
        /// <returns>True if cache is cleared.</returns>
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "ClearRightsCache", ReturnDescription = "True if cache is cleared.", ReturnDescriptionDe = "True, wenn der Cache gelöscht werden konnte.",
            Description = "Clears the rights cache", DescriptionDe = "Löscht den Rechte-Cache.")]
        bool ClearRightsCache(IAppContext env);

        /// <summary>
        /// Creates a personal functiongroup role
        /// </summary>
        /// <param name="env">The app context.</param>
        /// <returns>True if successfull.</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "CreatePersonalFunctionGroupRole", ReturnDescription = "True, if successfull.", ReturnDescriptionDe = "True, wenn erfolgreich.",
            Description = "Creates a personal functiongroup role", DescriptionDe = "Erstellt eine neue Personalfunktionsgruppe.")]
        bool CreatePersFunctionGroupRole(IAppContext env,
            [ArgInfo("rolename", "name of the role to create", "Rollenname")]string roleName);

        /// <summary>
        /// Creates a personal functiongroup role
        /// </summary>
        /// <param name="env">The app context.</param>
        /// <returns>True if successfull.</returns>
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "AddPersonalFunctionGroupRoleOld", ReturnDescription = "True, if successfull.", ReturnDescriptionDe = "True, wenn erfolgreich.",
            Description = "Creates a personal functiongroup role", DescriptionDe = "Erstellt für den aktiv geöffneten Benutzer eine Benutzerrolle als Personalfunktionsgruppe.")]
        bool AddPersFunctionGroupRole(IAppContext env);

        #endregion CreateUser

        /// <summary>
        /// Adds global rights to a role.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="roleName">The role to add the rights to.</param>
        /// <param name="globalRightIds">The Ids of the rights to add.</param>
        /// <returns>True if rights where added.</returns>
        [ApiFunction(DisplayName = "AddGlobalRightsToRole", ReturnDescription = "", ReturnDescriptionDe = "True, wenn die globalen Rechte der Rolle hinzugefügt wurden",
            Description = "Returns true if the global rights were successfully added to the role", DescriptionDe = "Fügt globale Rechte einer Rolle hinzu.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool AddGlobalRightsToRole(IAppContext env, [ArgInfo("rolename", "name of the role", "Rollenname")]string roleName,
            [ArgInfo("globalRightId", "GlobalRightId", "Globale Rechte, die der Rolle hinzugefügt werden sollen.", "VFMAPI_GlobalRightPicker")]params int[] globalRightIds);

        /// <summary>
        /// Adds table rights to a role.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="roleName">The role to add the rights to.</param>
        /// <param name="tableRightsIds">The Ids of the rights to add.</param>
        /// <returns>True if rights where added.</returns>
        [ApiFunction(DisplayName = "AddTableRightsToRole", ReturnDescription = "", ReturnDescriptionDe = "True, wenn die Tabellen-Rechte der Rolle hinzugefügt wurden",
            Description = "Returns true if the table rights were successfully added to the role", DescriptionDe = "Fügt Tabellen-Rechte einer Rolle hinzu.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool AddTableRightsToRole(IAppContext env, [ArgInfo("rolename", "name of the role", "Rollenname")]string roleName,
            [ArgInfo("defno", "Def File Number", "DefFileNo der Tabelle, für die die Tabellenrechte angelegt werden sollen.", "VFMAPI_SelectTblNo")]int defno,
            [ArgInfo("tablerightids", "TableRightIds", "Tabellenrechte, die der Rolle hinzugefügt werden sollen.", "VFMAPI_TableRightPicker")]params int[] tableRightsIds);

        /// <summary>
        /// Executes an expression without user restrictions
        /// </summary>
        /// <param name="env">The app context.</param>
        /// <param name="executeExpression">The expression to execute.</param>
        /// <returns>Returns the result of the execution.</returns>
        [ApiFunction(DisplayName = "ExecuteWithoutUserRestrictions", ReturnDescription = "", ReturnDescriptionDe = "True, wenn die Tabellen-Rechte der Rolle hinzugefügt wurden",
            Description = "Returns true if the table rights were successfully added to the role", DescriptionDe = "Fügt Tabellen-Rechte einer Rolle hinzu.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" }, IsVisibleInCategoryTree = false)]
        object ExecuteWithoutUserRestrictions(IAppContext env, [ArgInfo("executeExpression", "Expression to execute without user restrictions", "Ausdruck, der ohne Anwender-Einschränkungen ausgeführt werden soll"), LambdaArgumentDefinition(0, HasParameter = false)]object executeExpression);

        /// <summary>
        /// Has user global right.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="globalRightId">The Id of the global right to check for.</param>
        /// <returns>True if user has global right.</returns>
        [ApiFunction(DisplayName = "HasUserGlobalRight", ReturnDescription = "", ReturnDescriptionDe = "True, wenn der aktuelle Benutzer das globale Benutzerrecht besitzt.",
            Description = "Returns true if the user has the global right which has to be verified'", DescriptionDe = "Prüft, ob der aktuelle Benutzer das angegebene globale Benutzerrecht besitzt.")]
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Client, Categories = new[] { "Basics.Rights" })]
        bool HasUserGlobalRight(IAppContext env, [ArgInfo("globalRightId", "GlobalRightId", "Globales Benutzerrecht, das gepr�ft werden soll.", "VFMAPI_GlobalRightPicker")]int globalRightId);

        /// <summary>
        /// Has user table right.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tblRightId">The Id of the table right to check for.</param>
        /// <param name="defno">The defno of the table.
        /// Defaults to <c>-1</c></param>
        /// <returns>True if user has table right.</returns>
        [ApiFunction(DisplayName = "HasUserTableRight", ReturnDescription = "True, if user has table right.", ReturnDescriptionDe = "True, wenn der aktuelle Benutzer das Tabellenrecht besitzt.",
            Description = "Returns true if the user has the table right which has to be verified", DescriptionDe = "Prüft, ob der aktuelle Benutzer das angegebene Tabellenrecht für die angegebene Tabelle besitzt.")]
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Client, Categories = new[] { "Basics.Rights" })]
        bool HasUserTableRight(IAppContext env,
            [ArgInfo("tblRightId", "TableRightId", "Tabellenrecht, das geprüft werden soll.", "VFMAPI_TableRightPicker")]int tblRightId,
            [ArgInfo("defno", "Def File Number", "DefFileNo der Tabelle, für das das Recht geprüft werden soll.", "VFMAPI_SelectTblNo", IsOptional = true), DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)]int defno);

        /// <summary>
        /// Has user field right.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fieldRightid">The Id of the field right to check for.</param>
        /// <param name="fId">field definition number</param>
        /// <param name="defno">
        /// The defno of the table.
        /// Defaults to <c>-1</c>
        /// </param>
        /// <returns>True if user has field right.</returns>
        [ApiFunction(DisplayName = "HasUserFieldRight",
            Description = "Returns true if the user has the field right which has to be verified")]
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Client, Categories = new[] { "Basics.Rights" })]
        bool HasUserFieldRight(IAppContext env,
            [ArgInfo("fid", "FId", "", "VFMAPI_SelectFId")]int fId,
            [ArgInfo("fieldRightId", "FieldRightId", "Feldrecht, das geprüft werden soll.", "VFMAPI_FieldRightPicker")]int fieldRightid,
            [ArgInfo("defno", "Def File Number", "", "VFMAPI_SelectTblNo", IsOptional = true), DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)]int defno);

        #region VFMAPI

        /// <summary>
        /// Gets the current installids main language
        /// </summary>
        /// <param name="env">The context</param>
        [ApiFunction(DisplayName = "GetCurrentMainLanguage", ReturnDescription = "Main language of current installId.", ReturnDescriptionDe = "Hauptsprache der aktuellen InstallId.",
            Description = "Returns the main language of the current installId", DescriptionDe = "Ergibt die Hauptsprache der aktuellen InstallId.")]
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Client, Categories = new[] { "Basics.Rights" })]
        string GetCurrentMainLanguage(IAppContext env);

        /// <summary>
        /// Gets the current installid
        /// </summary>
        /// <param name="env">The context</param>
        [ApiFunction(DisplayName = "GetCurrentInstallId", ReturnDescription = "InstallId of current user.", ReturnDescriptionDe = "InstallId des aktuellen Benutzers.",
            Description = "Returns the installId of the current user", DescriptionDe = "Ergibt die aktuelle InstallId des aktuellen Benutzers.")]
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Client, Categories = new[] { "Basics.Rights" })]
        string GetCurrentInstallId(IAppContext env);

        /// <summary>
        /// Gets the url of the current installid
        /// </summary>
        /// <param name="env">The context</param>
        [ApiFunction(DisplayName = "GetCurrentInstallIdUrl", ReturnDescription = "", ReturnDescriptionDe = "",
            Description = " Returns the url of the current installid", DescriptionDe = "")]
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Client, Categories = new[] { "Basics.Rights" })]
        string GetCurrentInstallIdUrl(IAppContext env);

        /// <summary>
        /// Opens a user session for the given credentials
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="userId">the user id</param>
        /// <param name="mandantId">the id of the mandant the user should be logged in</param>
        /// <param name="installId">the installid to create the session for</param>
        /// <param name="password">the password (the password can be empty if the user trying to create the session is an Administrator)</param>
        /// <returns>securityToken of the created session</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "CreateUserSession", ReturnDescription = "Security-Token.", ReturnDescriptionDe = "Security-Token, das die Sitzung eindeutig identifiziert.",
            Description = "Creates a user session for the given credentials", DescriptionDe = "�ffnet eine Benutzer-Sitzung für die angegebene InstallId.")]
        string CreateUserSession(IAppContext env,
            string userId,
            [ArgInfo("password", "the password (the password can be empty if the user trying to create the session is an Administrator)", "Passwort des Benutzers (kann leer sein, wenn der Benutzer ein Administrator ist)", IsOptional = true), DefaultContextSource(typeof(string), null)]string password,
            [ArgInfo("installid", "the installid to create the session for", "InstallId für die die Sitzung erstellt werden soll.", IsOptional = true), DefaultContextSource(typeof(string), null)]string installId,
            [ArgInfo("mandantid", "the id of the mandant the user should be logged in", "MandantenId", IsOptional = true), DefaultContextSource(typeof(int), 1)]int mandantId);

        /// <summary>
        /// Closes a user session
        /// </summary>
        /// <param name="env">the context</param>
        /// <param name="securityToken">the security token of the session to close</param>
        /// <param name="password">the password (the password can be empty if the user trying to create the session is an Administrator)</param>
        /// <returns>bool value</returns>
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "CloseUserSession", ReturnDescription = "True if session is closed", ReturnDescriptionDe = "True, wenn die Sitzung geschlossen werden konnte.",
            Description = "Closes a user session", DescriptionDe = "Schließt die Benutzer-Sitzung mit dem angegebenen Security-Token.")]
        bool CloseUserSession(IAppContext env, [ArgInfo("securityToken", "Security token", "Security Token, der Sitzung die geschlossen werden soll.")]string securityToken, [ArgInfo("password", "the password (the password can be empty if the user trying to create the session is an Administrator)", "Passwort des Benutzers (kann leer sein, wenn der Benutzer ein Administrator ist)", IsOptional = true), DefaultContextSource(typeof(string), null)]string password);

        /// <summary>
        /// Closed the current sessions
        /// </summary>
        /// <param name="env">the context</param>
        /// <returns>bool value</returns>
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "CloseCurrentSession", ReturnDescription = "True if session is closed", ReturnDescriptionDe = "True, wenn die Sitzung geschlossen werden konnte.",
            Description = "Closes the current user session", DescriptionDe = "Schließt die aktuelle Benutzer-Sitzung")]
        bool CloseCurrentSession(IAppContext env);

        /// <summary>
        /// gets the securityToken of the current session
        /// </summary>
        /// <param name="env">the context</param>
        /// <returns>the security token (as string)</returns>
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Client, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "CurrentSecurityToken", ReturnDescription = "The current securityToken.", ReturnDescriptionDe = "SecurityToken der aktuellen Benutzer-Sitzung.",
            Description = "Returns the securityToken of the current session", DescriptionDe = "Gibt das SecurityToken der aktuellen Benutzer-Sitzung an.")]
        string CurrentSecurityToken(IAppContext env);

        /// <summary>
        /// check if current token is valid
        /// </summary>
        /// <param name="env">the context</param>
        /// <param name="targetToken">the token to validate</param>
        /// <returns>true or false</returns>
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "ValidateSecurityToken", ReturnDescription = "", ReturnDescriptionDe = "",
             Description = "Returns true if the current token is valid", DescriptionDe = "")]
        bool ValidateSecurityToken(IAppContext env, string targetToken);

        #endregion VFMAPI

        #region Testing

        /// <summary>
        /// Runs an expression as a user without user restrictions
        /// </summary>
        /// <param name="env">app context</param>
        /// <param name="userId">user id:</param>
        /// <param name="expression">the lamda</param>
        /// <returns>the result of the expression</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Coding.UnitTest.Rights" })]
        [ApiFunction(DisplayName = "RunAsUser", ReturnDescription = "result of the lambda expression", ReturnDescriptionDe = "Ergebnis des Lambda-Ausdrucks",
            Description = "Executes a lambda expression as an user", DescriptionDe = "Führt einen Lambda-Ausdruck als angegebener Nutzer aus")]
        object RunAsUser(IAppContext env, string userId,
            [LambdaArgumentDefinition(0)]object expression, [ArgInfo("Arguments for LambdaPlaceHolder", "Arugmente fürs die Lambda", "Argumente fürs Lambda.", IsOptional = true)]params object[] args);

        /// <summary>
        /// Runs an expression as a client (aka mandator)
        /// </summary>
        /// <param name="env">app context</param>
        /// <param name="clientId">the clientId</param>
        /// <param name="expression">the lamda</param>
        /// <returns>the result of the expression</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "RunAsClient", ReturnDescription = "result of the lambda expression", ReturnDescriptionDe = "Ergebnis des Lambda-Ausdrucks", IsMetaFunction = false,
            Description = "Executes a lambda expression as a client", DescriptionDe = "Führt einen Lambda-Ausdruck unter dem angegebenen Mandanten aus")]
        object RunAsClient(IAppContext env, int clientId,
            [LambdaArgumentDefinition(0)]object expression, [ArgInfo("Arguments for LambdaPlaceHolder", "Arugmente fürs die Lambda", "Argumente fürs Lambda.", IsOptional = true)]params object[] args);

        /// <summary>
        /// Runs an expression as a user with the given token
        /// </summary>
        /// <param name="env">app context</param>
        /// <param name="token">the authentication token</param>
        /// <param name="expression">the lamda</param>
        /// <returns>the result of the expression</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Coding.UnitTest.Rights" })]
        [ApiFunction(DisplayName = "RunAsToken", ReturnDescription = "result of the lambda expression", ReturnDescriptionDe = "Ergebnis des Lambda-Ausdrucks", IsMetaFunction = false,
            Description = "Executes a lambda expression as an user", DescriptionDe = "Führt einen Lambda-Ausdruck unter dem angegebenen Token aus")]
        object RunAsToken(IAppContext env, string token,
            [LambdaArgumentDefinition(0)]object expression, params object[] args);

        #endregion Testing

        /// <summary>
        /// Is single client license.
        /// </summary>
        /// <param name="env">context.</param>
        /// <returns>False if multiple clients (Mandators) are supported.</returns>
        [ApiFunction(DisplayName = "IsSingleClientLicense", ReturnDescription = "False if multiple clients (Mandators) are supported", ReturnDescriptionDe = "False, falls Mandantenversion",
            Description = "Retrieve Mandator License", DescriptionDe = "Mandantenversion abfragen", IsMetaFunction = false)]
        [BrickDefinition(BrickScope.Wave4Client | BrickScope.Wave4Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool IsSingleClientLicense(IAppContext env);

        /// <summary>
        /// Checks whether two clientgroups contain each other
        /// </summary>
        /// <param name="env">context.</param>
        /// <param name="record">record to check</param>
        /// <returns>True if circular references are found</returns>
        [ApiFunction(DisplayName = "HasClientGroupCircularReference", ReturnDescription = "True, if circular reference is found.", ReturnDescriptionDe = "True, wenn eine zirkuläre Abhängigkeit gefunden wurde.",
            Description = "check for circular references in clientgroup assignment record", DescriptionDe = "Prüft in der Mandantengruppenzuordnung nach zirkulären Referenzen.")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        bool HasClientGroupCircularReference(IAppContext env, [DefaultContextSource(RuleArgNames.CurrentRecord, typeof(IRecord)), ArgInfo("record", "record to check", "Datensatz der geprüft werden soll", IsOptional = true)]IRecord record);

        /// <summary>
        /// Returns the username for the give login
        /// </summary>
        /// <param name="env">The app context.</param>
        /// <param name="login">The login to search for.</param>
        /// <returns>The users username.</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Rights" })]
        [ApiFunction(DisplayName = "GetUserIdByLogin", ReturnDescription = "The username", ReturnDescriptionDe = "Der Benutzername", IsMetaFunction = false,
                Description = "Returns the username by the given login", DescriptionDe = "Gibt den Benutzername anhand des Logins zurück")]
        string GetUserIdByLogin(IAppContext env, string login);

        #region Session

        /// <summary>
        /// Returns the number of active user session
        /// </summary>
        /// <param name="env">the app context</param>
        /// <param name="tokenSource">the tokensource  of the user</param>
        /// <param name="clientId">the clientId the user has to be assigned to (-1 for all)</param>
        /// <param name="excludeChildSessions">child sessions will not be include in count</param>
        /// <param name="excludeSystemSessions">system sessions will not be include in count</param>
        /// <param name="excludeDatamanagementSessions">datamanagement sessions will not be include in count</param>
        /// <returns>number of sessions for the given source and clientId if supplied</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Security.Authentication" })]
        [ApiFunction(DisplayName = "GetSessionCount", ReturnDescription = "number of sessions for the given source and clientId", ReturnDescriptionDe = "Anzahl Sitzungen für die TokenSource und ClientId", IsMetaFunction = false,
            Description = "Returns the number of active session for the source and clientId", DescriptionDe = "Gibt die Anzahl der aktiven Sessions für eine bestimmte Anmeldequelle (falls angegeben) und Mandanten (falls angegeben) zurück")]
        int GetSessionCount(IAppContext env,
            [ArgInfo("tokenSource", "The source we should filter for (or Unknow for all)", "Die Anmeldequelle auf die gefiltert werden soll oder Unknown für alle", DefaultArgumentBrick = "RightsApi_TokenSourcePicker", IsOptional = true), DefaultContextSource(typeof(TokenSource), TokenSource.Unknown)]TokenSource tokenSource,
            [ArgInfo("clientId", "The clientid that we should filter for (or -1 for all)", "Der Mandant auf den gefiltert werden soll oder -1 für alle", IsOptional = true), DefaultContextSource(typeof(int), -1)]int clientId,
            [ArgInfo("excludeChildSessions", "child sessions should not be counted", "Untersitzungen für einen Mandanten sollen nicht gezählt werden", IsOptional = true), DefaultContextSource(typeof(bool), true)]bool excludeChildSessions,
            [ArgInfo("excludeSystemSessions", "system sessions should not be counted", "Systemsitzungen für einen Mandanten sollen nicht gezählt werden", IsOptional = true), DefaultContextSource(typeof(bool), true)]bool excludeSystemSessions,
            [ArgInfo("excludeDatamanagementSessions", "datamanagement sessions should not be counted", "Datamanagementsitzungen für einen Mandanten sollen nicht gezählt werden", IsOptional = true), DefaultContextSource(typeof(bool), true)]bool excludeDatamanagementSessions);


        /// <summary>
        /// Picker for TokenSourceType.
        /// </summary>
        /// <param name="env">The current AppContext.</param>
        /// <param name="enumPos">The enum position value.</param>
        /// <returns>Returns <see cref="TokenSource"/>.</returns>
        [ApiFunction(DisplayName = "TokenSourcePicker", ReturnDescription = "TokenSource", ReturnDescriptionDe = "TokenSource", IsCustomLiteral = true, InitFunction = typeof(FunctionCustomLiteral),
            Description = "Returns selected TokenSource", DescriptionDe = "Auswahldialog für die TokenSource (Anmelde Quelle).")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Control = BrickUiControl.EnumPicker | BrickUiControl.EnumPickerDialog, Categories = new[] { "Modules.Import" })]
        TokenSource TokenSourcePicker(IAppContext env, int enumPos);

        /// <summary>
        /// get the current TokenSource
        /// </summary>
        /// <param name="env">The curren AppContext.</param>
        /// <returns>TokenSource</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Security.Authentication" })]
        [ApiFunction(DisplayName = "GetCurrentTokenSource", ReturnDescription = "AuthenticationRuleResult", ReturnDescriptionDe = "AuthenticationRuleResult",
            Description = "return an AuthenticationRuleResult", DescriptionDe = "gibt ein AuthenticationRuleResult zurück")]
        TokenSource GetCurrentTokenSource(IAppContext env);
        #endregion Session

        #region Authentication und AuthorizationRule

        /// <summary>
        /// Picker for <see cref="CyroTix.Server.CoreApi.Lib.AuthenticationResult"/>.
        /// </summary>
        /// <param name="env">The current AppContext.</param>
        /// <param name="enumPos">The enum position value.</param>
        /// <returns>The created instance.</returns>
        [ApiFunction(DisplayName = "AuthenticationResultPicker", ReturnDescription = "authentication result", ReturnDescriptionDe = "Authentifizierungsergebnis", IsCustomLiteral = true, InitFunction = typeof(FunctionCustomLiteral),
            Description = "Chooses an authentication result", DescriptionDe = "Wählt ein Authentifizierungsergebnis")]
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Control = BrickUiControl.EnumPicker | BrickUiControl.EnumComboBox, Categories = new[] { "Basics.Security.Authentication" })]
        CyroTix.Server.CoreApi.Lib.AuthenticationResult AuthenticationResultPicker(IAppContext env, int enumPos);

        /// <summary>
        /// creates and sets an AuthenticationRuleResult
        /// </summary>
        /// <param name="env">The current AppContext.</param>
        /// <param name="authenticationResult">The AuthenticationResult for the <see cref="AuthenticationRuleResult"/>.</param>
        /// <param name="userId">The UserId for the <see cref="AuthenticationRuleResult"/>.</param>
        /// <param name="locale">The Locale for the <see cref="AuthenticationRuleResult"/>.</param>
        /// <param name="defWorld">The DefWorld.</param>
        /// <returns>AuthenticationRuleResult</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Security.Authentication" })]
        [ApiFunction(DisplayName = "CreateAuthenticationRuleResult", ReturnDescription = "AuthenticationRuleResult", ReturnDescriptionDe = "AuthenticationRuleResult",
            Description = "return an AuthenticationRuleResult", DescriptionDe = "gibt ein AuthenticationRuleResult zurück")]
        AuthenticationRuleResult CreateAuthenticationRuleResult(IAppContext env,
            [ArgInfo("authenticationResult", "AuthenticationResult", "AuthenticationResult", "RightsApi_AuthenticationResultPicker")]CyroTix.Server.CoreApi.Lib.AuthenticationResult authenticationResult,
            [ArgInfo("userId", "UserId", "UserId", IsOptional = true)]string userId, [ArgInfo("locale", "Locale", "Locale", IsOptional = true)]string locale, [ArgInfo("defWorld", "DefWorld", "DefWorld", IsOptional = true)]string defWorld);

        /// <summary>
        /// checks a password hash with a random salt  against an unhashed password
        /// </summary>
        /// <param name="env">the context</param>
        /// <param name="passHash">password hash</param>
        /// <param name="nonHashedPassword">password</param>
        /// <returns>bool, true for successfull comparison</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Security.Authentication" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "VerifyPasswordHashAgainstPasswordOld", ReturnDescription = "true - if the password is matched", ReturnDescriptionDe = "true falls die Passwörter übereinstimmen",
            Description = "checks a password hash with a random salt against an unhashed password", DescriptionDe = "Prüft ob der Random Salt Passwort Hash dem übergebenen nicht gehashten Passwort entspricht")]
        bool VerifyPasswordHashAgainstPassword(IAppContext env, string passHash, string nonHashedPassword);

        /// <summary>
        /// checks a password hash with a random salt  against another already hashed password
        /// </summary>
        /// <param name="env">the context</param>
        /// <param name="passwordHash">password hash</param>
        /// <param name="passwordHashFromDb">hashed password from DB</param>
        /// <returns>bool, true for successfull comparison</returns>
        [BrickDefinition(BrickScope.Server, WebExecutionSide.Server, Categories = new[] { "Basics.Security.Authentication" })]
        [ApiFunction(DisplayName = "VerifyPasswordHashAgainstPassword", ReturnDescription = "true - if the password is matched", ReturnDescriptionDe = "true falls die Passwörter übereinstimmen",
            Description = "checks a password hash with a random salt against the hashed password from DB", DescriptionDe = "Prüft ob der Random Salt Passwort Hash dem gehashten Passwort aus der DB entspricht")]
        bool VerifyPasswordHashAgainstPassword2(IAppContext env, string passwordHash, string passwordHashFromDb);

        #endregion Authentication und AuthorizationRule
    }
}
