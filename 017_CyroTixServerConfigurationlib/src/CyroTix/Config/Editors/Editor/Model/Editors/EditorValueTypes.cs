namespace CyroTix.Config.Editors.Editor.Model.Editors
{
  /// <summary>
  ///   Value types for automatic conversion within the reflection wrapper
  /// </summary>
  public enum EditorValueTypes
  {
    /// <summary>
    ///   boolean value
    /// </summary>
    Bool,

    /// <summary>
    ///   argb color value
    /// </summary>
    Color,

    /// <summary>
    ///   date and time value
    /// </summary>
    Date,

    /// <summary>
    ///   integer value
    /// </summary>
    Int,

    /// <summary>
    ///   float value
    /// </summary>
    Number,

    /// <summary>
    ///   termeentryvalue
    /// </summary>
    TermEntry,

    /// <summary>
    ///   string value
    /// </summary>
    String,

    /// <summary>
    ///   simple list of values
    /// </summary>
    IntList,

    /// <summary>
    ///   time value
    /// </summary>
    Time,

    /// <summary>
    ///   key value pair list
    /// </summary>
    KeyValue,

    /// <summary>
    ///   Any combobox
    /// </summary>
    ComboBox
  }
}
