using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using CyroTix.Framework.Util;

namespace ZalroNor.APIDefinition.Impl {
  /// <summary>
  /// Eine Funktion wird von Appstack aus der Metadaten-Representation einer Klasse 
  /// und deren Methodendefinition generiert und dient der Darstellung und Kommunikation
  /// zwischen den einzelnen Ebenenen.
  /// </summary>
  [Serializable]
  public sealed class ApiFunctionParameterDefinition : IComparable {

    #region Attribute

    private bool _isOptional;
    private bool _isHidden;

    #endregion

    #region Methoden

    /// <summary>
    /// Im Kommunikationsfall benötigter Konstruktor.
    /// </summary>    
    public ApiFunctionParameterDefinition() {}

    /// <summary>
    /// Used directly, this constructor leaves IsOptional and IsHidden false, so a params array
    /// built this way is not optional unless the caller sets it.
    /// </summary>
    public ApiFunctionParameterDefinition(string name, Type paramType, bool isParamsArray, LambdaArgumentDefinition[] lambdaSignature, DefaultContextSourceAttribute defaultValue) {
      Name = name;
      DisplayName = name;
      ParameterType = paramType;
      IsParamsArray = isParamsArray;
      DefaultValue = defaultValue;
      LambdaSignature = lambdaSignature;
    }

    public ApiFunctionParameterDefinition(string name, Type paramType, bool isParamsArray, LambdaArgumentDefinition[] lambdaSignature) {
      Name = name;
      DisplayName = name;
      ParameterType = paramType;
      IsParamsArray = isParamsArray;
      DefaultValue = null;
      LambdaSignature = lambdaSignature;
    }

    /// <summary>
    /// Erstellt ein FunctionParameter anhand der entsprechenden Metadatendaten.
    /// </summary>
    /// <param name="m">Parameter Information</param>
    /// <param name="lambdaParameterCount">Anzahl der Lambda-Parameter</param>
    public ApiFunctionParameterDefinition(ParameterInfo m, int lambdaParameterCount = 0)
      : this(
             m.Name,
             m.ParameterType,
             IsParams(m),
             CreateLambdaSignature(m.Position, m, lambdaParameterCount),
             TypeUtil.GetCustomAttribute(m, typeof(DefaultContextSourceAttribute), false) as DefaultContextSourceAttribute) {
      // Without an ArgInfoAttribute, Description, DefaultArgumentBrick and
      // ParamsArrayAdditionDescription stay null, DisplayName stays equal to Name, and IsOptional
      // is true only through DefaultValue.
      ArgInfoAttribute argInfo = TypeUtil.GetCustomAttribute(m, typeof(ArgInfoAttribute), false) as ArgInfoAttribute;
      // Extra-Argument-Infos vorhanden.
      if (argInfo != null) {
        // The German text is used only when it is non-empty and the current culture's two-letter
        // language is "de"; otherwise Description falls back to the neutral text, which may itself
        // be null.
        if (!string.IsNullOrEmpty(argInfo.DescriptionDe) && CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "de") {
          Description = argInfo.DescriptionDe;
        } else {
          Description = argInfo.Description;
        }
        // An empty or null display name in the attribute keeps the reflection name as DisplayName.
        if (!string.IsNullOrEmpty(argInfo.Name)) {
          DisplayName = argInfo.Name;
        }

        DefaultArgumentBrick = argInfo.DefaultArgumentBrick;
        // ParamsArray muss automatisch Optional sein!
        IsOptional = argInfo.IsOptional || IsParamsArray;
        IsHidden = argInfo.IsHiddenParameter;
        ParamsArrayAdditionDescription = argInfo.ParamsArrayAdditionDescription;
        // Checked after IsOptional is assigned, so a params array (forced optional above) or a
        // parameter with a DefaultValue (IsOptional getter returns true) also makes a hidden flag
        // throw.
        if ((IsParamsArray || IsOptional) && IsHidden) {
          throw new ArgumentException("Ein ParamsArray oder optionaler Parameter kann nicht als versteckter Parameter eingegeben werden!");
        }
      }
    }

    private static bool IsParams(ParameterInfo param) {
      // The C# params keyword emits ParamArrayAttribute on the parameter, which is what is
      // detected here.
      return System.Attribute.IsDefined(param, typeof(ParamArrayAttribute));
    }

    private static LambdaArgumentDefinition[] CreateLambdaSignature(int parameterIndex, ParameterInfo param, int lambdaParameterCount = 0) {
      // Only attributes declared directly on this parameter are read; an unannotated parameter
      // yields an empty array, which IsLambdaParameter treats as not a lambda.
      List<LambdaArgumentDefinitionAttribute> list = param.GetCustomAttributes(typeof(LambdaArgumentDefinitionAttribute), false).Cast<LambdaArgumentDefinitionAttribute>().ToList();
      // Lambda arguments are ordered by Placement before indexing, so index i reflects the
      // placement order and not the order GetCustomAttributes returned them in.
      list.Sort((x, y) => x.Placement.CompareTo(y.Placement));
      LambdaArgumentDefinition[] lambdaSignature = new LambdaArgumentDefinition[list.Count];
      for (int i = 0; i < list.Count; i++) {
        // Each lambda argument receives its sorted position, the owning parameter's position and
        // the caller's lambda parameter count.
        lambdaSignature[i] = new LambdaArgumentDefinition(param, list[i], i, parameterIndex, lambdaParameterCount);
      }
      return lambdaSignature;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Falls vorhanden, stellt diese Eigenschaft die Signatur des Parameters dar, sofern es sich um einen Lambda-Parameter handelt.
    /// </summary>
    public LambdaArgumentDefinition[] LambdaSignature { get; set; }

    /// <summary>
    /// Ist true, falls dieser Parameter ein Context Parameter ist.
    /// </summary>
    public bool IsContextParameter {
      // True for IAppContext and any type implementing it, so derived context types count as
      // context parameters too.
      get { return typeof(IAppContext).IsAssignableFrom(ParameterType); }
    }

    /// <summary>
    /// Ist true, falls für diesen Parameter ein Default-Wert suggeriert werden kann.
    /// </summary>
    public bool IsDefaultParameter {
      get { return DefaultValue != null; }
    }

    public bool IsLambdaParameter {
      // Both null, as left by the parameterless constructor, and an empty array count as not a
      // lambda parameter.
      get { return LambdaSignature != null && LambdaSignature.Length != 0; }
    }

    /// <summary>
    /// Der Name ist Bestandteil der Signatur, daher ist seine Anwesenheit wichtig, 
    /// um Konflikte zu vermeiden.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Name, den die Parameterklasse im Falle einer Ausgabe benutzt.
    /// </summary>
    public string DisplayName { get; private set; }

    /// <summary>
    /// Optional. Dieser Parameter kann verwendet werden, um Informationen bzgl. der Bedeutung
    /// einer bestimmten Funktion zu geben.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Der Parametertyp braucht nicht zwangsläufig dem physikalischen Typ zu entsprechen,
    /// da eine Funktion möglicherweise einen vererbten Typ bzw. einen Standardtyp (Enumeration)
    /// übergibt. Dies ist notwenidig, um bspw. ein StackDialog zu realisieren, das einen anderen
    /// Typ erfordert als der eigentliche Code.
    /// </summary>
    public Type ParameterType { get; private set; }

    /// <summary>
    /// Feld, das anzeigt, ob der Parameter optional ist.
    /// </summary>
    public bool IsOptional {
      get {
        // A default context source makes the parameter optional regardless of the stored flag, so
        // setting IsOptional to false has no effect while DefaultValue is set.
        if (DefaultValue != null) {
          return true;
        }
        return _isOptional;
      }
      set { _isOptional = value; }
    }

    /// <summary>
    /// Feld, das anzeigt, ob der Parameter versteckt ist.
    /// </summary>
    public bool IsHidden {
      get { return _isHidden; }
      set { _isHidden = value; }
    }

    /// <summary>
    /// Feld, ob der Parameter ein ParamsArray ist.
    /// </summary>
    public bool IsParamsArray { get; private set; }

    /// <summary>
    /// Dieses Feld beherbergt die Zusatzbeschreibung für ParamsArray-Parameter.
    /// </summary>
    public string ParamsArrayAdditionDescription { get; private set; }

    /// <summary>
    /// Serialisierung nicht möglich, daher ignoriert.
    /// </summary>
    [XmlIgnore]
    public DefaultContextSourceAttribute DefaultValue { get; set; }

    public string DefaultArgumentBrick { get; set; }

    #endregion

    #region Vergleich mit ApiFunctionParameterDefinition

    /// <summary>
    /// Vergleicht zwei ApiFunctionParameterDefinition anhand des Namens. Bei Übereinstimmung wichtig ist
    /// der absolute Typ.
    /// </summary>
    /// <param name="other">Die zweite Instanz.</param>
    /// <returns>0 = gleich, -1 her kleiner, 1 = größer</returns>
    public int CompareTo(ApiFunctionParameterDefinition other) {
      // A null other sorts after this instance, i.e. non-null instances come first.
      if (other == null)
        return -1;

      // Culture-sensitive string comparison, whereas CompareTo(object) uses ordinal comparison, so
      // the two overloads can order the same names differently. A null Name throws here.
      int result = Name.CompareTo(other.Name);
      if (result != 0) {
        return result;
      }

      // Equal names are broken by the full type name; a type whose FullName is null (for example a
      // generic parameter) throws here.
      result = ParameterType.FullName.CompareTo(other.ParameterType.FullName);
      if (result == 0) {
        return 0;
      }

      return result;
    }

    #endregion

    #region Implementation of IComparable

    /// <summary>
    ///     Compares the current instance with another object of the same type and returns an integer that indicates
    ///     whether the current instance precedes, follows, or occurs in the same position in the sort order as the
    ///     other object.
    /// </summary>
    /// <returns>
    ///     A value that indicates the relative order of the objects being compared. The return value has these meanings:
    ///     Value Meaning Less than zero This instance precedes <paramref name="obj" /> in the sort order. Zero This
    ///     instance occurs in the same position in the sort order as <paramref name="obj" />. Greater than zero This
    ///     instance follows <paramref name="obj" /> in the sort order. If <paramref name="obj" /> is not of this type, -1.
    /// </returns>
    /// <param name="obj">An object to compare with this instance. </param>
    public int CompareTo(object obj) {
      // Typed ordering by Name, DisplayName, IsHidden, DefaultArgumentBrick, Description,
      // ParamsArrayAdditionDescription, IsParamsArray, IsOptional. ParameterType is not compared
      // here, unlike the typed overload, so two parameters differing only in type compare as
      // equal. A non-matching or null obj returns -1.
      ApiFunctionParameterDefinition other = obj as ApiFunctionParameterDefinition;
      if (other != null) {
        int func = string.CompareOrdinal(Name, other.Name);
        if (func != 0) {
          return func;
        }
        func = string.CompareOrdinal(DisplayName, other.DisplayName);
        if (func != 0) {
          return func;
        }
        func = IsHidden.CompareTo(other.IsHidden);
        if (func != 0) {
          return func;
        }
        func = string.CompareOrdinal(DefaultArgumentBrick, other.DefaultArgumentBrick);
        if (func != 0) {
          return func;
        }
        func = string.CompareOrdinal(Description, other.Description);
        if (func != 0) {
          return func;
        }
        func = string.CompareOrdinal(ParamsArrayAdditionDescription, other.ParamsArrayAdditionDescription);
        if (func != 0) {
          return func;
        }
        func = IsParamsArray.CompareTo(other.IsParamsArray);
        if (func != 0) {
          return func;
        }
        func = IsOptional.CompareTo(other.IsOptional);
        if (func != 0) {
          return func;
        }
        return 0;
      }

      return -1;
    }
    #endregion
  }
}
