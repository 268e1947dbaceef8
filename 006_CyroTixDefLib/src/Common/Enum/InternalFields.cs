namespace CyroTix.DefLib.Common.Enum
{
	using System;
	using Core.Db;
	using Framework.Serialization;
	using System.Xml.Serialization;

	/// <summary>
	/// Column titles used in the database for internal values. The strings must stay stable,
	/// because existing tables use them as column names.
	/// </summary>
	public class InternalFieldNames
	{
		/// <summary>
		/// Has no summary. Its meaning follows only from where it is used.
		/// </summary>
		public const string AsUTransCount = "UC";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_GUID.</summary>
		public const string Guid = "G";
		
		public const string OutdoorSign = "OUTDOR";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_ZAEHLER.</summary>
		public const string Counter = "Z";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_IMP_MAND.</summary>
		public const string MandatorId = "M";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_XIMP_MAND.</summary>
		public const string XmandatorId = "XM";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_GUID_VAR.</summary>
		public const string VariantGuid = "V";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_IMP_SESS.</summary>
		public const string ImportSessionId = "IMPSES";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_IST_LAYOUT.</summary>
		public const string TemplateFlag = "TEMPLT";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_IST_WEGGESCHL.</summary>
		public const string HiddenFlag = "HIDDEN";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_IST_GESCHUETZT</summary>
		public const string LockedFlag = "LOCKED";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_IST_GELOESCHT</summary>
		public const string DeletedFlag = "DELETD";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_FILTER</summary>
		public const string Filter = "FLT";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_USERNAME.</summary>
		public const string UserName = "USERNAME";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_PCNAME.</summary>
		public const string PcName = "PCNAME";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_PCUSERNAME.</summary>
		public const string PcUserName = "PCUSERNAME";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_TIMESTEMP.</summary>
		public const string TimeStamp = "TIMESTEMP";

		public const string CrTimeStamp = "CRTIMESTAMP";
		
		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_ARCHIVIERT</summary>
		public const string Archiving = "A";

		/// <summary>Feldtitel in der Datenbank für den Wert im Feld V_COMPLEXID</summary>
		public const string TransId = "I6";

		public const string SpeedupColumnNamePart = "SC";

		/// <summary>
		/// Main and X variants of the parent columns differ only by the "X" prefix. The matching
		/// field ids are swapped by Utils.MainFieldsFId.
		/// </summary>
		public const string ParentGuid = "PARG";
		public const string XparentGuid = "XPARG";
		public const string ParentId = "PARID";
		public const string XparentId = "XPARID";
		public const string ParentTableNo = "PARTBL";
		public const string XparentTableNo = "XPARTBL";
		/// <summary>
		/// Link columns of a sub-transaction, combined in DefDbUTransBase's internal fields.
		/// </summary>
		public const string OtransGuid = "OTRANSGUID";
		public const string ChildTransParentGuid = "CHILDTRANSPARENTGUID";
		public const string ChildTransParentTableNo = "CHILDTRANSPARENTTBLNO";
		public const string ChildTransMandatorId = "CHILDTRANSM";
		public const string OtransTableNo = "OTRANSTBLNO";
		public const string OtransParentGuid = "OTRANSPARENTGUID";
		public const string OtransParentTableNo = "OTRANSPARENTTBLNO";
		public const string OtransMandatorId = "OTRM";
		public const string ChildTransTableNo = "CHILDTRANSTBLNO";
		public const string ChildTransGuid = "CHILDTRANSGUID";

		public const string UtransSortOrder = "UTRSORT";

		/// <summary>
		/// Left and right variants of the transaction link columns, each with the same set of
		/// parts: Guid, table number, parent Guid, parent table number and mandator.
		/// </summary>
		public const string LeftTransGuid = "LTRG";
		public const string LeftTransTableNo = "LTRTBL";
		public const string LeftTransParentGuid = "LTRPARG";
		public const string LeftTransParentTableNo = "LTRPARTBL";
		public const string LeftTransMandatorId = "LTRM";
		public const string RightTransGuid = "RTRG";
		public const string RightTransTableNo = "RTRTBL";
		public const string RightTransParentGuid = "RTRPARG";
		public const string RightTransParentTableNo = "RTRPARTBL";
		public const string RightTransMandatorId = "RTRM";
		public const string DmsLinkZugeordneterMandant = "LINKM";
		public const string DmsLinkZugeordneteTabelle = "LINKT";
		public const string DmsLinkZugeordGuid = "LINKG";

		#region Personen

		public const string PersonalUserId = "USERID";
		public const string PersonalLogin = "LOGIN";
		public const string PersonalDefWorld = "DEFWORLD";
		public const string PersonalPassword = "PASSWD";
		public const string PersonalDomainUserName = "ACCDOM";
		public const string PersonalUserType = "ACCTYPE";
		public const string PersonalAccessType = "USERACC";
		public const string PersonalLocale = "USERLOCALE";
		public const string PersonalPwChangeDate = "PWCHANGEDATE";

		#endregion

		#region Clients

		public const string ClientName = "CLIENTNAME";
		public const string ClientId = "CLIENTID";
		public const string NonActiveFlag = "NONACTIVE";
		public const string ClientCurrency = "CURRENCY";
		public const string ClientTimezone = "TIMEZONE";

		#endregion
	}

	public class SelectionOverAllObjects
	{
		/// <summary>
		/// Pseudo table number for a selection over all objects. It must not collide with any real
		/// table number.
		/// </summary>
		public const int TblNo = 999999;

		public const string Icon = "selectionOverAllObjects";
	}

	public class StaticTableNames
	{
		/// <summary>
		/// Fixed table names that are not generated from a table number.
		/// </summary>
		public const string TransLink = "T_TRANS_LINK";
		public const string UTransLink = "T_UTRANS_LINK";
	}
}
