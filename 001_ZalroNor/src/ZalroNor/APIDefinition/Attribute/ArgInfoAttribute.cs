using System;

namespace ZalroNor.APIDefinition.Attribute {
  /// <summary>
  /// Beschreibt einen Parameter einer API-Funktion (Anzeigename, Beschreibung in neutraler und deutscher Sprache,
  /// optional ein Brick, der als Standard-Argument vorgeschlagen wird).
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
  public class ArgInfoAttribute : System.Attribute {

    /// <summary>
    /// Erstellt die Parameterbeschreibung.
    /// </summary>
    /// <param name="name">Anzeigename des Parameters</param>
    /// <param name="description">Beschreibung (neutral/englisch)</param>
    /// <param name="descriptionDe">Beschreibung (deutsch)</param>
    public ArgInfoAttribute(string name, string description, string descriptionDe) {
      Name = name;
      Description = description;
      DescriptionDe = descriptionDe;
    }

    /// <summary>
    /// Erstellt die Parameterbeschreibung mit einem Brick, der als Standard-Argument vorgeschlagen wird.
    /// </summary>
    public ArgInfoAttribute(string name, string description, string descriptionDe, string defaultArgumentBrick)
      : this(name, description, descriptionDe) {
      DefaultArgumentBrick = defaultArgumentBrick;
    }

    /// <summary>
    /// Anzeigename des Parameters.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Beschreibung (neutral/englisch).
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Beschreibung (deutsch).
    /// </summary>
    public string DescriptionDe { get; set; }

    /// <summary>
    /// Name des Bricks, der als Standard-Argument vorgeschlagen wird.
    /// </summary>
    public string DefaultArgumentBrick { get; set; }

    /// <summary>
    /// Der Parameter muss nicht belegt werden.
    /// </summary>
    public bool IsOptional { get; set; }

    /// <summary>
    /// Der Parameter wird in der Oberfläche nicht angezeigt.
    /// </summary>
    public bool IsHiddenParameter { get; set; }

    /// <summary>
    /// Zusatzbeschreibung für ParamsArray-Parameter.
    /// </summary>
    public string ParamsArrayAdditionDescription { get; set; }
  }
}
