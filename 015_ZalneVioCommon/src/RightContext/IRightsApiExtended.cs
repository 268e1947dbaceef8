using System;
using System.Collections.Generic;
using ZalroNor.Context;
using ZalneVio.Common.ComponentRole;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Framework.Util;
using CyroTix.Restricts.Manager;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Restriction;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.VfmApi.Lib.Client;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common.RightContext
{
    /// <summary>
    /// Remote contract for managing users, roles, tenants and rights. Members marked Cache have
    /// results cached by the callable layer according to the given security token behaviour, so
    /// changes may only show after that cache is cleared.
    /// </summary>
    public interface IRightsApiExtended
    {
        /// <summary>
        /// Erzeugt bzw liefert ein Token (Guid).
        /// Das Token entspricht einem Client, das an jeder Serveranfragen angehängt wird
        /// </summary>
        string GetClientToken (int clientId, string clientGroupId);
        
        /// <summary>
        /// Logging in connected server
        /// </summary>
        /// <returns>Session Id (Guid)</returns>
        string CreateSession(string installId, string userId, string password, int mandantId, IAppContext env);

        /// <summary>
        /// Close session of user
        /// </summary>
        bool CloseSession(Guid token);

        /// <summary>
        ///     Überprüft ob für einen User recht auf einen Anlagebereich existiert.
        /// </summary>
        /// <exception cref="NotLoadedException">Computer or user are not initialized!</exception>
        /// <param name="rightName">TableRight Objekt</param>
        /// <param name="tblNo">Tabellennummer der Tabelle die gesucht wird.</param>
        /// <returns>true wenn der gefundene Wert einer Zahl größer Null entspricht.</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        bool CheckTableRights(string userId, TableRights rightName, int tblNo, Guid? apiSessionGuid = null);

        /// <summary>
        /// Prüft globale Rechte. Greift das Recht für den Benutzer?
        /// </summary>
        /// <exception cref="NotLoadedException">Computer or user are not initialized!</exception>
        /// <param name="installId">Installation</param>
        /// <param name="userId">Userid</param>
        /// <param name="rightName">Welches Recht wird geprüft?</param>
        /// <returns>True wenn das Recht greift.</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        bool CheckGlobalRights(string installId, string userId, GlobalRights rightName, Guid? apiSessionGuid = null);
        
        /// <summary>
        /// Rolle zu Benutzer hinzufügen (Ist in DLL-Bibliothek DllCore erstellt)
        /// </summary>
        void AddRoleToUser(string installId, string username, string roleName, IApiSession apiSession = null,
            CallSource callSource = CallSource.Server);

        /// <summary>
        /// Remove role from selected user
        /// </summary>
        void RemoveRoleFromUser(string installId, string username, string roleName, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Rollenbeschränkungen für den Anwender holen
        /// </summary>
        /// <param name="installId">Mandaten-Id</param>
        /// <param name="username">Userid</param>
        /// <param name="calculateFormulas">Should formulas be calculated?</param>
        /// <returns>RestrictionManager object</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        RestrictionManager GetRestrictionManagerOfUser(string installId, string username, bool calculateFormulas, Guid? apiSessionGuid = null);

        /// <summary>
        /// Rollenbeschränkungen für den Anwender holen
        /// </summary>
        /// <param name="roleName">Rollenname</param>
        /// <param name="calculateFormulas">Should formulas be calculated?</param>
        /// <param name="personnelFunction">Welche Sprecherfunktion wurde im Client gewählt</param>
        /// <returns>RestrictionManager object</returns>
        RestrictionManager GetRestrictionManagerOfRole(string roleName, bool calculateFormulas, 
            PersonnelFunction personnelFunction, Guid? apiSessionGuid = null);

        /// <summary>
        /// Liefert das Objekt mit den Soll-Rechten
        /// </summary>
        RestrictionSet GetRestrictionOptions(bool isPersFunctionalGroup, bool allMandators, IApiSession apiSession = null, bool? isAdmin = null);

        /// <summary>
        /// Owner Mandantenbeschränkung (ssst - Scheiss sehr schlimme Tabellen)
        /// </summary>
        MandatorRestrictionOption GetAllMandatorRestrictionOption();

        /// <summary>
        /// Lädt die Rollen eines bestimmten Benutzers
        /// </summary>
        /// <param name="installId">InstallId</param>
        /// <param name="username">Username</param>
        /// <returns>RoleList</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallIdAndUserId)]
        RoleList GetRoleListOfUser(string installId, string username, Guid? apiSessionGuid = null, bool domainAuthentication = false);

        /// <summary>
        /// Fragt ab ob ein Benutzer die angegebene Rolle hat.
        /// </summary>
        bool UserHasRole(string installId, string username, string roleName, IApiSession apiSession = null);

        /// <summary>
        /// Gibt eine Liste von Rollen an die ein Benutzer zugewiesen werden können (Einschließlich der Rolle die er besitzt)
        /// Was bleibt übrig von der Gesamtliste an Rollen
        /// </summary>
        List<Role> GetRemainingRoleListOfUser(string installId, string username, IApiSession apiSession = null);

        /// <summary>
        /// Lädt alle Rechte eines bestimmten Benutzers
        /// </summary>
        /// <param name="installId">InstallId</param>
        /// <param name="username">Username</param>
        /// <returns>Die Rechte des Benutzers</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        IReadOnlyList<RightAdapter> GetAllRightsOfUser(string installId, string username);

        /// <summary>
        /// Lädt alle Mandanten eines bestimmten Benutzers
        /// </summary>
        /// <param name="username">Username</param>
        /// <returns>Die Mandanten des Benutzers</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        IReadOnlyList<string> GetMandatorListOfUser(string username, Guid? apiSessionGuid = null);

        /// <summary>
        /// Lädt alle ClientContexts eines bestimmten Benutzers (ssst - Scheiss sehr schlimme Tabellen)
        /// </summary>
        /// <returns>Die ClientContexts des Benutzers</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallIdAndUserId)]
        IReadOnlyList<ClientContext> GetClientContextListOfUser(Guid? apiSessionGuid = null);

        /// <summary>
        /// Get all restriction options with some extra restrictions for none admin users in client groups
        /// </summary>
        RestrictionSet GetRestrictionOptionsWithClientGroup(string clientGroupId = null);
        
        /// <summary>
        /// Holt die Mandanten eines bestimmten Benutzers unter Berücksichtigung ob er über SSO mappende Mandantengruppen besitzt
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        IReadOnlyList<string> GetMandatorListOfUserSso(string username);

        /// <summary>
        /// Liefert TRUE wenn Anwender dem Mandant zugewiesen werden darf
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        bool IsMandatorAllowedForUser(string username, int mandantid);

        /// <summary>
        /// Mandanten-Liste aus Konfiguration holen
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        IReadOnlyList<string> GetAllMandators(Guid? apiSessionGuid = null);
        
        /// <summary>
        /// Vefmmuser mit Mandant verknüpfen
        /// </summary>
        /// <param name="installId">Id der Installation aus der die Benutzerdaten geladen werden sollen</param>
        /// <param name="role">WithMandatorToMap</param>
        bool CheckMandatorMapping(string installId, string mandatorName, Role role, IApiSession apiSession = null);

        /// <summary>
        /// Lädt alle Benutzer für eine bestimmte Installation
        /// </summary>
        /// <param name="installId">Id der Installation aus der die Benutzerdaten geladen werden sollen</param>
        /// <param name="personalTerms">Terms from learning contentproducer</param>
        /// <param name="limit">Datensatzbegrenzung</param>
        /// <param name="filter">Filter key: tableName/column/expression, value: value of filtering</param>
        /// <returns>Eine Liste von allen Benutzern.</returns>
        List<User> GetAllUsers(string installId, string[] personalTerms, int limit = 0,
            Dictionary<string, string> filter = null);

        /// <summary>
        /// Gibt die Benutzerdaten in einem User-Objekt zurück.
        /// </summary>
        /// <param name="installId">Id der Installation aus der die Benutzerdaten geladen werden sollen</param>
        /// <param name="personalTerms">Terms from learning contentproducer</param>
        /// <param name="userUniqueId">Guid des Anwenders</param>
        /// <returns>Das Benutzerobjekt.</returns>
        User GetUserFromGuid(string installId, string[] personalTerms, string userUniqueId);

        /// <summary>
        /// Gibt alle Rollen zurück.
        /// </summary>
        /// <param name="installId">Installation aus der Rollen geladen werden sollen</param>
        /// <param name="apiSessionGuid">Api Session</param>
        /// <returns>Alle vorhanden Rollen als RoleArray.</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        IReadOnlyList<Role> GetAllRoles(string installId = null, Guid? apiSessionGuid = null);

        /// <summary>
        /// Liefert Rolle anhand der Primärkey/Guid
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        string GetRoleNameById(Guid guid);

        /// <summary>
        /// Löschen des Benutzers und persistieren
        /// </summary>
        void DeleteUser(string installId, Guid userId, string username, IApiSession apiSession = null, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Löscht Daten von einem Anwender testet. Nach dessen Löschen(Themen Kommunikation etc.)
        /// </summary>
        void RunAfterDeleteUser(IApiSession apiSession, Guid userId);

        /// <summary>
        /// Löschen der Rolle und persistieren
        /// </summary>
        void DeleteRole(string installId, string roleName, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Gibt an ob ein Benutzer unter dem Benutzernamen existiert.
        /// </summary>
        /// <param name="installId">Id der Installation</param>
        /// <param name="username">Der Benutzername.</param>
        /// <returns>True wenn der Benutzer existiert.</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        bool UserExist(string installId, string username);

        /// <summary>
        /// Liefert TRUE wenn der Anmeldename existiert
        /// </summary>
        /// <param name="installId">Id der Installation</param>
        /// <param name="username">Der Anmeldebenutzername.</param>
        /// <returns>True wenn der Benutzer existiert.</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        bool LoginExist(string installId, string username);

        /// <summary>
        /// Fügt einen neuen Benutzer hinzu.
        /// </summary>
        /// <param name="installId">Id der Installation</param>
        /// <param name="username">Der Benutzername.</param>
        /// <param name="password">Das Passwort.</param>
        /// <param name="mandantId">Der Mandant.</param>
        /// <param name="restrictionOptions">Die Rollenbeschränkungseinstellungen.</param>
        /// <param name="userId">Erstellender Benutzer</param>
        /// <returns>Benutzerobjekt</returns>
        User AddNewUser(string installId, string username, string password, int mandantId, RestrictionSet restrictionOptions,
            string userId, IApiSession apiSession, CallSource callSource = CallSource.Server);
        
        /// <summary>
        /// Prüft ob eine Rolle existiert.
        /// </summary>
        /// <param name="installId">Id der Installation</param>
        /// <param name="rolename">Der Rollenname hat eine Länge von 20.</param>
        /// <returns>True wenn die Rolle existiert.</returns>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        bool RoleExist(string installId, string rolename, Guid? apiSessionGuid = null);

        /// <summary>
        /// Fügt eine Neue Rolle hinzu.
        /// </summary>
        /// <param name="installId">Id der Installation</param>
        /// <param name="roleName">Der Rollenname hat eine Länge von 20.</param>
        /// <returns>Rolle</returns>
        Role AddNewRole(string installId, string roleName, IApiSession apiSession = null, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Mappings persistieren (ISRELEVANTVFMUSERMAPPING)
        /// </summary>
        void PersistMandatorMapping(string roleName, string mandatorName, bool delete, string vfmUser, string installId, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Passwort zurücksetzen
        /// </summary>
        void ResetPassword(string installId, string userName, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Rolle umbenennen
        /// </summary>
        void RenameRole(string oldRoleName, string rolename, string installId, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Subrolle mit Oberrolle verknüpfen
        /// </summary>
        Role AddExistingSubRoleToRole(Guid parentRoleId, Guid roleId, string installId, CallSource callSource = CallSource.Server);

        /// <summary>
        /// User kopieren
        /// </summary>
        /// <param name="origUser">Zu kopierender Anwender</param>
        /// <param name="username">Neuer Anmeldebenutzername</param>
        /// <param name="password">Neues Passwort</param>
        /// <param name="installId">Id der Installation</param>
        /// <param name="vfmUsername">VFM-Benutzername</param>
        /// <param name="mandantId">Zielmandant</param>
        /// <param name="restrictionOptions">Einstellungen der Rollenschränke</param>
        /// <param name="userId">Id des anlegenden Benutzers</param>
        User CopyUser(User origUser, string username, string password, string vfmUsername,
            string installId, int mandantId, RestrictionSet restrictionOptions, string userId,
            CallSource callSource = CallSource.Server);

        /// <summary>
        /// Rolle kopieren
        /// </summary>
        /// <param name="origRoleName">Zu kopierende Rolle</param>
        /// <param name="rolename">Neue Rolle</param>
        /// <param name="vfmUsername">Benutzername</param>
        /// <param name="installId">InstallId</param>
        /// <param name="machineName">Rechnername</param>
        /// <param name="envusername">Username laut Environment</param>
        Role CopyRole(string origRoleName, string rolename, string vfmUsername, string installId, string machineName,
            string envusername, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Entities persistieren
        /// </summary>
        UserRestriction PersistRoleRestriction(object restriction, string roleName, string vfmUser, string installId, IApiSession apiSession = null, CallSource callSource = CallSource.Server);

        /// <summary>
        /// veraltete Restrictions löschen
        /// </summary>
        void DeleteObsoleteRestrictions(Guid restrictionId, string roleName, List<object> restrictionList, string installId, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Subrolle aus Oberrolle entfernen
        /// </summary>
        /// <param name="parentRole">Zu bearbeitende Oberrolle</param>
        /// <param name="subRole">Zu löschende Subrolle</param>
        /// <param name="installId">InstallId</param>
        void RemoveSubRoleFromRole(Role parentRole, Role subRole, string installId, CallSource callSource = CallSource.Server);
        
        /// <summary>
        /// Get table rights of selected role
        /// </summary>
        void GetTableRightsOfRole(string installId, Role role);

        /// <summary>
        /// Get global rights of selected role
        /// </summary>
        void GetGlobalRightsOfRole(string installId, Role role);

        /// <summary>
        /// Get field rights of selected role
        /// </summary>
        void GetFieldRightsOfRole(string installId, Role role);

        /// <summary>
        /// Save both global and table rights of role.
        /// </summary>
        /// <param name="installId">InstallId</param>
        /// <param name="rightList">New list of rights</param>
        /// <param name="roleName">Name of role to save rights to</param>
        void SaveGlobalTableFieldRights(string installId, List<RightAdapter> rightList, string roleName,
            CallSource callSource = CallSource.Server);

        /// <summary>
        /// Gibt eine Liste von Rollen an die einer Rolle zugewiesen werden können.
        /// Was bleibt übrig von der Gesamtliste an Rollen
        /// </summary>
        List<Role> GetRemainingRoleList(string installId, Role role);

        /// <summary>
        /// Wechselt das Passwort des Benutzers.
        /// </summary>
        [NonAuthorize]
        PasswordChangeResult ChangePassword(string installId, string version, int mandantId, string username,
            string pwHash,
            string newPw, bool pwExpired);

        /// <summary>
        /// persistiert eine Personalfunktionsgruppe
        /// </summary>
        /// <param name="rolename">Rollenname</param>
        /// <param name="isPersFunctionGroup">Zeigt an, dass es sich bei der Rolle um eine Personalfunktionsgruppe handelt</param>
        /// <param name="installId">Installation</param>
        /// <param name="tblNoPers">Tabellennummer der Zieltabelle</param>
        void UpdatePersonalFunctionGroup(string rolename, bool isPersFunctionGroup, string installId, int tblNoPers, 
            CallSource callSource = CallSource.Server);

        /// <summary>
        /// Liefert die Guid des Anwenders
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        Guid GetUserGuid(string username);

        /// <summary>
        /// Liefert die Rolle anhand der Guid
        /// </summary>
        Role GetRoleFromGuid(string installId, Guid roleId, bool loadSubRoles = false);

        /// <summary>
        /// Ändert den Rollenicon
        /// </summary>
        void SetRoleIcon(string iconName, string rolename, string installId, CallSource callSource = CallSource.Server);
        
        /// <summary>
        /// Fügt eine neue Personalfunktionsgruppe hinzu.
        /// </summary>
        /// <param name="roleName">Rolle</param>
        /// <param name="persFunctionGroupDesc">Interntexte als XML</param>
        /// <param name="installId">Installation</param>
        /// <param name="mandantId">Mandant</param>
        /// <param name="standardTerms">Terms from learning contentproducer</param>
        /// <param name="restrictionOptions">Restriktionsoptionen</param>
        /// <param name="userId">Anlegender Anwender</param>
        void AddPersonalFunctionGroup(string roleName, string persFunctionGroupDesc, string installId, int mandantId,
            string[] standardTerms, RestrictionSet restrictionOptions, string userId,
            CallSource callSource = CallSource.Server);

        /// <summary>
        /// Benennt einen Domänen-Benutzer um
        /// </summary>
        void RenameDomainUser(string installId, string username, string newDomainUserName,
            RestrictionSet restrictionOptions, string userId, int mandantId, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Anwender holen welche einem bestimmten Mandantenschrank zugewiesenen Rollen besitzen
        /// </summary>
        /// <param name="roleName">Rolle</param>
        /// <param name="installId">InstallId</param>
        List<User> GetUserListOfRole(string roleName, string installId, bool implicitMappings = false);

        /// <summary>
        /// User Standardrolle hinzufügen
        /// </summary>
        /// <param name="username">Benutzername des Anwenders dem die Standardrolle zugewiesen werden soll</param>
        /// <param name="installId">Installation</param>
        void AddStandardRole(string username, string userid, string installId, IApiSession apiSession = null, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Fügt eine Neue Personalfunktionsgruppe hinzu.
        /// </summary>
        /// <param name="roleName">Der Rollenname hat eine Länge von 20.</param>
        /// <param name="installId">Id der Installation.</param>
        void AddNewPersonnelFunctionGroup(string roleName, string installId, IApiSession apiSession = null, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Persist start date
        /// </summary>
        void SaveRoleStartDate(string installId, DateTime startDate, string roleName, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Persist end date
        /// </summary>
        void SaveRoleEndDate(string installId, DateTime endDate, string roleName, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Persist password policy
        /// </summary>
        void SaveRolePasswordPolicy(string installId, bool passwordPolicy, string roleName, CallSource callSource = CallSource.Server);

        /// <summary>
        /// Liefert die GUID der Super-Rolle
        /// </summary>
        /// <param name="installId">InstallId</param>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        Guid GetStandardRoleGuid(string installId);

        /// <summary>
        /// Fügt neue Globalrechte einer Rolle hinzu
        /// </summary>
        void AddGlobalRightsToRole(IList<int> rightList, string roleName, IApiSession apiSession = null,
            CallSource callSource = CallSource.Server);

        /// <summary>
        /// Fügt neue Tabellenrechte einer Rolle hinzu
        /// </summary>
        void AddTableRightsToRole(IList<int> rightList, int tableNo, string roleName, IApiSession apiSession = null,
            CallSource callSource = CallSource.Server);

        /// <summary>
        /// Liefert das Objekt mit den Ist-Rechten.
        /// </summary>
        RestrictionSet GetUserRestrictionOptions(string installId, string userName, bool isAdmin, IApiSession apiSession = null);

        /// <summary>
        /// Löscht alle Sessions
        /// </summary>
        void ClearPools();

        /// <summary>
        /// Schreibe Logging Meldung
        /// </summary>
        /// <param name="message">Meldung</param>
        void WriteChangeLog(string message);

        /// <summary>
        /// Liefert den aktuellen Anwender als StateTableObjCatReader
        /// </summary>
        StateTableObjCatReader GetCurrentUserRecord();

        /// <summary>
        /// Liefert die Guids der Rollen für die die Components zugewiesen wurden
        /// </summary>
        List<Guid> GetAvailableRoleIds();

        /// <summary>
        /// Liefert alle Komponenten denen die Rollen zugewiesen wurden
        /// </summary>
        /// <exception cref="NotLoadedException">Programrights must be loaded!</exception>
        /// <exception cref="NotSupportedException">ALL_COMPONENT_ROLE-Recht ist nicht vorhanden!</exception>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        IReadOnlyList<AvailabilityData> LoadAvailabilities(string installId, string persFunctionName, bool isPersFunctionalGroup, GlobalRights rightEditAll);

        /// <summary>
        /// Gibt eine Liste von Rollen an die ein Benutzer via Client zugewiesen werden können (Einschließlich der Rolle die er besitzt)
        /// Was bleibt übrig von der Gesamtliste an Rollen
        /// </summary>
        [Cache(CacheSecurityTokenBehavior.UseInstallId)]
        IReadOnlyList<Role> GetRemainingRoleListOfUserInCurrentClient(string installId, string username);

        /// <summary>
        /// Überprüft ob für einen User recht auf das angegebene Feld existiert.
        /// </summary>
        bool CheckFieldRights(string userId, FieldRights rightName, int tblNo, int fId, Guid? apiSessionGuid = null);

        /// <summary>
        /// Liefert alle erlaubten Clientrollen für einen Anwender
        /// </summary>
        Dictionary<string, ClientGroup> GetAllClientGroupsOfUser(string username = null, Guid? apiSessionGuid = null);

        /// <summary>
        /// Liefert alle Anwender die ein bestimmtes globales Recht besitzen
        /// </summary>
        List<Guid> GetUsersWithGlobalRight(GlobalRights globalRight);

        /// <summary>
        /// Entfernt eine Restriktion von einer definierten Rolle
        /// </summary>
        void DeleteRestrictionFromRole(string restrictionXml, string roleName,
            CallSource callSource = CallSource.Server);
    }
}
