// ReSharper disable once CheckNamespace
namespace CyroTix.DefLib.Common.Enum
{
	using Core;

	/// <summary>
	/// Ausrichtung einer Kartenzeile.
	/// </summary>
	public enum CardLineOrientation
	{
		/// <summary>
		/// Die Felder liegen sich Horizontal.
		/// </summary>
		Horizontal = 0,

		/// <summary>
		/// Die Felder liegen sich Vertikal.
		/// </summary>
		Vertical = 1,
	}

	/// <summary>
	/// Die Art des Cards z.b. Normal oder UTrans.
	/// </summary>
	public enum CardRangeType
	{
		/// <summary>
		/// Normale Defcard.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// UTrans Defcard.
		/// </summary>
		UTrans = 1,
	}

	/// <summary>
	/// Mögliche Werte für den Type vom Katalogfeld, damit ist nicht der Typ in der Tabelle gemeint, sondern ob es im Katalog angezeigt wird.
	/// </summary>
	[System.Flags]
	public enum CatTypes
	{
        /// <summary>
		/// Dieses Feld kommt in keinem Katalog vor.
		/// </summary>
        None = 0,
		/// <summary>
		/// Feld erscheint in Begriffskatalogen.
		/// </summary>
		TermCat = 1,
		/// <summary>
		/// Feld erscheint in Typkatalogen.
		/// </summary>
		TypeCat = 2,
	}

	/// <summary>
	/// Mit diesen Flags legst du die Verwendung einer Tabelle und ihrer Felder fest.
	/// </summary>
	[System.Flags]
	public enum DefTypes
	{
		/// <summary>
		/// Flag values are distinct powers of two, so a table can have several uses at once. For
		/// example, Object | Catalog = 3.
		/// </summary>
		None     =  0,
		Object   =  1, // Objekttabelle
		Catalog  =  2, // Katalog
		Trans    =  4, // Bewegung
		UTrans   =  8, // Unterbewegung
		Other    = 16, // sonstige Tabelle
	}

	/// <summary>
	/// Gibt den präzisen Inhalt des des DisplayFelds an.
	/// </summary>
	[Framework.Serialization.LanronoSerializable]
	public enum DisplayElement
	{
		/// <summary>
		///The text
		/// </summary>
		[LocalizedDescription("2954#Text")]
		Text,
		/// <summary>
		///The value
		/// </summary>
		[LocalizedDescription("309#Wert")]
		Value,
		/// <summary>
		///The label
		/// </summary>
		[LocalizedDescription("2164#Bezeichner")]
		Label,
		/// <summary>
		///The unit
		/// </summary>
		[LocalizedDescription("227#Einheit")]
		Unit
	}

	/// <summary>
	/// Gibt die Anordnung eines Displayfelds an.
	/// </summary>
	[System.Flags]
	public enum DisplayPosition
	{
		/// <summary>
		/// The none
		/// </summary>
		None = 0,
		/// <summary>
		/// The left
		/// </summary>
		Left = 1,
		/// <summary>
		/// The center
		/// </summary>
		Center = 2,
		/// <summary>
		/// The right
		/// </summary>
		Right = 4,
		/// <summary>
		/// Das Element liegt am Oberen Rand der Karte.
		/// </summary>
		Top = 16,
		/// <summary>
		/// Das Element liegt in der Mitte der Höhe der Karte.
		/// </summary>
		Middle = 32,
		/// <summary>
		/// Das Element liegt am Boden der Karte.
		/// </summary>
		Bottom = 64,
		/// <summary>
		/// The top left
		/// </summary>
		TopLeft = 17,
		/// <summary>
		/// The top center
		/// </summary>
		TopCenter = 18,
		/// <summary>
		/// The top right
		/// </summary>
		TopRight = 20,
		/// <summary>
		/// The middle left
		/// </summary>
		MiddleLeft = 33,
		/// <summary>
		/// The middle center
		/// </summary>
		MiddleCenter = 34,
		/// <summary>
		/// The middle right
		/// </summary>
		MiddleRight = 36,
		/// <summary>
		/// The bottom left
		/// </summary>
		BottomLeft = 65,
		/// <summary>
		/// The bottom center
		/// </summary>
		BottomCenter = 66,
		/// <summary>
		/// The bottom right
		/// </summary>
		BottomRight = 68,
	}

	/// <summary>
	/// Gibt die Art des Drawn-Fields an.
	/// </summary>
	public enum DrawnFieldKind
	{
		/// <summary>
		/// Normales Drawn-Field.
		/// </summary>
		[LocalizedDescription("2440#Normal")]
		Normal,

		/// <summary>
		/// Deaktiviertes Drawn-Field.
		/// </summary>
		[LocalizedDescription("3162#Deaktiviert")]
		Disabled,

		/// <summary>
		/// Das Drawn-Field ist eine Überschrift.
		/// </summary>
		[LocalizedDescription("2407#Überschrift")]
		Header,

		/// <summary>
		/// Das Drawn-Field hat einen eigenen Stil.
		/// </summary>
		[LocalizedDescription("3163#Eigener Stil")]
		Custom,

		/// <summary>
		/// Das Drawn-Field ist als wichtig gekennzeichnet.
		/// </summary>
		[LocalizedDescription("3164#Wichtig")]
		Important,
	}

}
