using System;
using System.Reflection;
using ZalroNor.APIDefinition.Attribute;

namespace ZalroNor.APIDefinition.Impl {
  /// <summary>
  /// Ein Argument der Signatur eines Lambda-Parameters, erzeugt aus dessen LambdaArgumentDefinitionAttribute.
  /// </summary>
  [Serializable]
  public sealed class LambdaArgumentDefinition {

    /// <summary>
    /// Im Kommunikationsfall benötigter Konstruktor.
    /// </summary>
    public LambdaArgumentDefinition() {}

    /// <summary>
    /// Erstellt das Lambda-Argument.
    /// </summary>
    /// <param name="param">Der Lambda-Parameter</param>
    /// <param name="attribute">Die Definition des Arguments</param>
    /// <param name="argumentIndex">Position des Arguments in der (nach Placement sortierten) Signatur</param>
    /// <param name="parameterIndex">Position des Lambda-Parameters in der Methode</param>
    /// <param name="lambdaParameterIndex">Wievielter Lambda-Parameter der Methode dies ist</param>
    public LambdaArgumentDefinition(ParameterInfo param, LambdaArgumentDefinitionAttribute attribute, int argumentIndex, int parameterIndex, int lambdaParameterIndex) {
      PlaceHolderBrick = attribute.PlaceHolderBrick;
      HasParameter = attribute.HasParameter;
      LambdaArgumentIndex = argumentIndex;
      ParameterIndex = parameterIndex;
      LambdaParameterIndex = lambdaParameterIndex;
      // Func<T0, T1, TResult>: the argument at index i has the generic argument i; a parameter
      // typed plainly (object) gives its arguments the type object.
      Type[] generic = param.ParameterType.IsGenericType ? param.ParameterType.GetGenericArguments() : Type.EmptyTypes;
      ResultType = argumentIndex < generic.Length - 1 ? generic[argumentIndex] : typeof(object);
    }

    /// <summary>
    /// Name des Bricks, der das Argument innerhalb des Lambdas liefert.
    /// </summary>
    public string PlaceHolderBrick { get; set; }

    /// <summary>
    /// false, wenn das Lambda keine Parameter hat.
    /// </summary>
    public bool HasParameter { get; set; }

    /// <summary>
    /// Position des Arguments in der Lambda-Signatur.
    /// </summary>
    public int LambdaArgumentIndex { get; set; }

    /// <summary>
    /// Position des Lambda-Parameters in der Methode.
    /// </summary>
    public int ParameterIndex { get; set; }

    /// <summary>
    /// Reihenfolge des Lambdas unter den Lambda-Parametern der Methode (nicht seine Parameterposition).
    /// </summary>
    public int LambdaParameterIndex { get; set; }

    /// <summary>
    /// Typ, den das Argument innerhalb des Lambdas hat.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public Type ResultType { get; set; }
  }
}
