namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
  /// <summary>
  ///   Different sources to fill items lists with
  /// </summary>
  public enum SourcesEnum
  {
    /// <summary>
    ///   From all tables of the database
    /// </summary>
    Tables,

    /// <summary>
    ///   From all objects of the object system defintition
    /// </summary>
    Objects,

    /// <summary>
    ///   From all codes of the defintion catalogs
    /// </summary>
    Catalogs,

    /// <summary>
    ///   From all existing translations of all definitions
    /// </summary>
    Trans,

    /// <summary>
    ///   From all catalogs for a given table
    /// </summary>
    TransWithTable,

    /// <summary>
    ///   From all (used) user defintions
    /// </summary>
    UTrans,

    /// <summary>
    ///   From all catalogs for a selected table together with user defintions
    /// </summary>
    UTransWithTable,

    /// <summary>
    ///   From all user definitions and translations
    /// </summary>
    UTransWithTrans,

    /// <summary>
    ///   From all fields
    /// </summary>
    Fids,

    /// <summary>
    ///   Fromm all fields of a table specified in the form
    /// </summary>
    FidsWidthTable,

    /// <summary>
    ///   From all objects and catalogs
    /// </summary>
    ObjectsAndCatalogs
  }
}
