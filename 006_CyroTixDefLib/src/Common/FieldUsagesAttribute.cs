namespace CyroTix.DefLib.Common
{
    using System;

    /// <summary>
    /// Wo der <see cref="Enum.FieldType"/> benutzt wird und was erlaubt ist.
    ///
    /// Siehe auch FieldTypeExtensions.
    /// </summary>
    public sealed class FieldUsagesAttribute : Attribute
    {
        /// <summary>
        /// Anfangswerte festlegen.
        /// </summary>
        public FieldUsagesAttribute()
        {
            // Every Allow flag and IsVisible default to true, so a member only has to name the
            // restrictions it has. All other flags default to false.
            IsVisible = true;
            AllowOnCard = true;
            AllowInSelection = true;
            AllowInCatalog = true;
            AllowInMobile = true;
            AllowInErb = true;
            AllowInNavi = true;
            AllowInSearch = true;
            AllowInCad = true;
            AllowInUTrans = true;
            AllowInUTransMobile = true;
            // Set explicitly, although false is already the default for a bool.
            ShowDisplayTypes = false;
        }

        /// <summary>
        /// Kann der FieldType visualisiert bzw. auf einer Stammkarte editiert werden?
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Das Feld hat die Möglichkeit Nachkommastellen zu machen.
        /// </summary>
        public bool HasDigits { get; set; }

        /// <summary>
        /// Das Feld hat die Möglichkeit ein Minimum und Maximum zu bestimmen.
        /// </summary>
        public bool HasMinMax { get; set; }

        /// <summary>
        /// Das Feld kann auf einer Karte bzw. Erfassungsmaske dargestellt werden.
        /// </summary>
        public bool AllowOnCard { get; set; }

        /// <summary>
        /// Das Feld kann als Anzeigefeld bzw. Standard beim Selektieren angezeigt werden.
        /// </summary>
        public bool AllowInSelection { get; set; }

        /// <summary>
        /// Das Feld kann in der Navigation verwendet werden.
        /// </summary>
        public bool AllowInNavi { get; set; }

        /// <summary>
        /// Das Feld kann beim Erfassen verwendet werden.
        /// </summary>
        public bool AllowInErb { get; set; }

        /// <summary>
        /// Das Feld kann im CAD verwendet werden.
        /// </summary>
        public bool AllowInCad { get; set; }

        /// <summary>
        /// Das Feld kann mobil bearbeitet werden - auf einer Stammkarte angezeigt werden.
        /// </summary>
        public bool AllowInMobile { get; set; }

        /// <summary>
        /// Erlaubt im Unter-Bewegungstab als Spalte.
        /// </summary>
        public bool AllowInUTrans { get; set; }

        /// <summary>
        /// Erlaubt im mobilen Unter-Bewegungstab als Spalte.
        /// </summary>
        public bool AllowInUTransMobile { get; set; }

        /// <summary>
        /// Das Feld kann in den Namensfeldern verwendet werden.
        /// </summary>
        public bool AllowInCatalog { get; set; }

        /// <summary>
        /// Das Feld kann in der Suche verwendet werden.
        /// </summary>
        public bool AllowInSearch { get; set; }

        /// <summary>
        /// Bearbeiten im Massensuchen und Ersetzen.
        /// </summary>
        public bool IsSearchable { get; set; }

        /// <summary>
        /// Mehrere Datensätze gleichzeitig bearbeiten.
        /// </summary>
        public bool IsSelectable { get; set; }

        /// <summary>
        /// Das Feld hat eine richtige Länge.
        /// </summary>
        public bool HasLength { get; set; }

        /// <summary>
        /// Das Feld kann auf einen Katalog verweisen.
        /// </summary>
        public bool HasCatalog { get; set; }

        /// <summary>
        /// Das Feld kann auf eine Tabelle verweisen.
        /// </summary>
        public bool HasDefCatalog { get; set; }

        /// <summary>
        /// Das Feld kann als Referenzfeld für eine Währung verwendet werden.
        /// </summary>
        public bool CanBeCurrencyReference { get; set; }

        /// <summary>
        /// Werden für das FieldType Displaytypes angezeigt.
        /// </summary>
        public bool ShowDisplayTypes { get; set; }
    }
}
