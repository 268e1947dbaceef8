namespace CyroTix.DefLib.Common
{
	/// <summary>Diese Konstanten stehen Ihnen für Programmierarbeiten zur Verfügung und können überall verwendet werden.</summary>
	public static class Constants
	{
		/// <summary>Das Präfix im Feldnamen, der auf ein Sprachfeld hinweist.</summary>
		public const string LangFieldNamePrefix = "L";

		/// <summary>Das Präfix im Feldnamen, der auf ein Währungsfeld hinweist.</summary>
		public const string CurrencyFieldNamePrefix = "C";

		/// <summary>Das Präfix im Feldnamen, der auf ein Währungsfeld des Originalbetrages hinweist.</summary>
		public const string OriginalCurrencyFieldNamePrefix = "CT";

		/// <summary>Die Länge einer VARCHAR-Spalte.</summary>
		public const int VarcharColumnLength = 255;

		/// <summary>Die Länge der Objekt-Id.</summary>
		public const int ObjIdLength = 50;

		/// <summary>Die Länge der Bewegungs-Id.</summary>
		public const int TransIdLength = 50;

		/// <summary>Die Länge einer Systemvariablen.</summary>
		public const int SysEnvVarLength = 50;

		/// <summary>Die Länge für das Feld Bezeichner im Katalog.</summary>
		public const int CatDescriptionLength = 65;

		/// <summary>
		/// Die minimale Länge einer Textspalte.
		/// </summary>
		public const int MinimalLength = 25;

		/// <summary>Länge einer normalen Nummernspalte.</summary>
		public const int NumberColumnLength = 25;

		/// <summary>Länge einer Datumsspalte.</summary>
		public const int DateColumnLength = 10;

		///<summary>Länge einer Zeitspalte.</summary>
		public const int TimeColumnLength = 5;

		/// <summary>Länge einer Jahr-Spalte.</summary>
		public const int YearColumnLength = 4;

		/// <summary>Länge einer Zeitraum-Spalte.</summary>
		public const int DurationColumnLength = 20;

		/// <summary>Länge einer E-Mail-Ardresse Spalte.</summary>
		public const int EmailColumnLength = 255;

		/// <summary>Länge einer Internet-Adresse Spalte.</summary>
		public const int UrlColumnLength = 255;
	}

	/// <summary>Bekannte Tags einer Tabelle.</summary>
	public static class TableTags
	{
		/// <summary>
		/// Tag value that is stored per table. Renaming it breaks tables that already carry the old
		/// tag.
		/// </summary>
		public const string TransToCat = "TransToCat";
	}
}
