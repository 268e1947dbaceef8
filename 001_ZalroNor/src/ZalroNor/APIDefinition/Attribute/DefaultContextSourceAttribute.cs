using System;
using CyroTix.Toolkit.Consts;

namespace ZalroNor.APIDefinition.Attribute {
  /// <summary>
  /// Gibt an, woher ein nicht belegter Parameter seinen Wert bekommt: aus dem Kontext-Eintrag ID
  /// oder, falls keiner angegeben ist oder der Kontext ihn nicht kennt, aus dem Ersatzwert.
  /// Ein Parameter mit diesem Attribut gilt als optional.
  /// </summary>
  [Serializable]
  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
  public class DefaultContextSourceAttribute : System.Attribute {

    /// <summary>
    /// Wert nur aus dem Ersatzwert (kein Kontext-Eintrag).
    /// </summary>
    public DefaultContextSourceAttribute(Type type, object fallbackValue)
      : this(RuleArgNames.Null, type, fallbackValue) {
    }

    /// <summary>
    /// Wert aus dem Kontext-Eintrag id, ohne Ersatzwert.
    /// </summary>
    public DefaultContextSourceAttribute(RuleArgNames id, Type type)
      : this(id, type, null) {
    }

    /// <summary>
    /// Wert aus dem Kontext-Eintrag id, sonst der Ersatzwert.
    /// </summary>
    public DefaultContextSourceAttribute(RuleArgNames id, Type type, object fallbackValue) {
      ID = id;
      Type = type;
      FallbackValue = fallbackValue;
    }

    /// <summary>
    /// Kontext-Eintrag, aus dem der Wert stammt.
    /// </summary>
    public RuleArgNames ID { get; private set; }

    /// <summary>
    /// Typ des Werts.
    /// </summary>
    public Type Type { get; private set; }

    /// <summary>
    /// Ersatzwert, wenn der Kontext den Eintrag nicht liefert.
    /// </summary>
    public object FallbackValue { get; private set; }
  }
}
