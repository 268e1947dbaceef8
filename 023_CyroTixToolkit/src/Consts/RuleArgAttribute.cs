using System;

namespace CyroTix.Toolkit.Consts {

    /// <summary>
    /// Attribut für <see cref="Enum" />, um zusätlich eine Beschreibung angeben zu können.
    /// </summary>
    [Serializable]
    public class RuleArgAttribute : Attribute {
        /// <summary>
        /// Konstuktor
        /// </summary>
        /// <param name="description">Beschreibung </param>
        /// <param name="isVisible">Sichtbarkeit</param>
        public RuleArgAttribute(string description, bool isVisible) {
            // Both values are stored as given; the description holds a language key, not
            // translated text.
            this.Description = description;
            this.IsVisible = isVisible;
        }

        /// <summary>
        /// Konstruktor für die Rule-Argumente in <see cref="RuleArgNames"/>: Schlüssel und ob das Argument an die aufrufende Regel weitergegeben wird.
        /// </summary>
        /// <param name="key">Schlüssel des Arguments</param>
        /// <param name="isVisible">Sichtbarkeit</param>
        /// <param name="exposeToParentRule">Weitergabe an die aufrufende Regel</param>
        public RuleArgAttribute(string key, bool isVisible = true, bool exposeToParentRule = false) {
            this.Description = key;
            this.IsVisible = isVisible;
            this.ExposeToParentRule = exposeToParentRule;
        }

        /// <summary>
        /// Gibt an, ob das Argument an die aufrufende Regel weitergegeben wird.
        /// </summary>
        public bool ExposeToParentRule { get; set; }

        /// <summary>
        /// Die Beschreibung<br /> wird auf Grund der Lokalisation bereits über die 
        /// Lang-Zeichenfolgen angegeben, da bei allen Rule-Arg Attributen die Beschreibung
        /// ein Part der Zeichenfolgen sind (z.B. FileSelection-RulePath-RuleArg-Folder für den FolderPath 
        /// oder Copy-RulePath-RuleArg-Overwrite für den Overwrite im Server. <br />
        /// Aktuell wird die Beschreibung nur in der DebugExecuteScript verwendet. Im 
        /// Rule Executor wird eine andere Sprache als die globale System-Anwendungssprache nicht unterstützt.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Legt die Sichtbarkeit auf der Oberfläche fest. 
        /// </summary>
        public bool IsVisible { get; set; }
    }
}
