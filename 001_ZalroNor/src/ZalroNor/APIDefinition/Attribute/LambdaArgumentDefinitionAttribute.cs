using System;

namespace ZalroNor.APIDefinition.Attribute {
  /// <summary>
  /// Kennzeichnet einen Parameter als Lambda-Ausdruck. Jedes Attribut beschreibt ein Argument des Lambdas:
  /// den Platzhalter-Brick, über den das Argument im Ausdruck erreicht wird, und seine Position (Placement).
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = true)]
  public class LambdaArgumentDefinitionAttribute : System.Attribute {

    /// <summary>
    /// Lambda-Argument ohne Platzhalter an Position 0.
    /// </summary>
    public LambdaArgumentDefinitionAttribute() : this(null, 0) {
    }

    /// <summary>
    /// Lambda-Argument ohne Platzhalter an der angegebenen Position.
    /// </summary>
    public LambdaArgumentDefinitionAttribute(int placement) : this(null, placement) {
    }

    /// <summary>
    /// Lambda-Argument, das über den Platzhalter-Brick erreicht wird, an Position 0.
    /// </summary>
    public LambdaArgumentDefinitionAttribute(string placeHolderBrick) : this(placeHolderBrick, 0) {
    }

    /// <summary>
    /// Lambda-Argument, das über den Platzhalter-Brick erreicht wird, an der angegebenen Position.
    /// </summary>
    public LambdaArgumentDefinitionAttribute(string placeHolderBrick, int placement) {
      PlaceHolderBrick = placeHolderBrick;
      Placement = placement;
      HasParameter = true;
    }

    /// <summary>
    /// Name des Bricks, der das Argument innerhalb des Lambdas liefert (null, wenn keiner).
    /// </summary>
    public string PlaceHolderBrick { get; set; }

    /// <summary>
    /// Position des Arguments in der Lambda-Signatur.
    /// </summary>
    public int Placement { get; set; }

    /// <summary>
    /// false, wenn das Lambda keine Parameter hat (nur ein Ergebnis liefert).
    /// </summary>
    public bool HasParameter { get; set; }
  }
}
