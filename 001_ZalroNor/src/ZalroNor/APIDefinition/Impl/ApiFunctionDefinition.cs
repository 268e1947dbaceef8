using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CyroTix.BrickSDK1;
using CyroTix.BrickSDK1.Attr;

namespace ZalroNor.APIDefinition.Impl {
  /// <summary>
  /// Metadaten einer API-Funktion, gelesen aus der Methode der API-Schnittstelle und ihrem
  /// ApiFunction-Attribut (Anzeigename, Beschreibung, Rückgabebeschreibung) sowie den Parameter-Attributen.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("ApiFunction: {InternName}")]
  public class ApiFunctionDefinition : IApiFunctionDefinition {

    /// <summary>
    /// Erstellt die Definition für die Methode unter dem Namen, unter dem sie im Brick-Table steht
    /// (z.B. "BrowserWindowApi_AddUrlParameter").
    /// </summary>
    public ApiFunctionDefinition(string internName, MethodInfo method) {
      InternName = internName;
      Method = method;
      JavascriptName = method.Name;
      ReturnType = method.ReturnType;
      CustomAttributes = method.GetCustomAttributes(false).OfType<IApiFunctionCustomAttribute>().ToArray();

      ApiFunctionAttribute apiFunction = CustomAttributes.OfType<ApiFunctionAttribute>().FirstOrDefault();
      bool german = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "de";
      if (apiFunction != null) {
        DisplayName = apiFunction.DisplayName;
        Description = german && !string.IsNullOrEmpty(apiFunction.DescriptionDe) ? apiFunction.DescriptionDe : apiFunction.Description;
        ReturnDescription = german && !string.IsNullOrEmpty(apiFunction.ReturnDescriptionDe) ? apiFunction.ReturnDescriptionDe : apiFunction.ReturnDescription;
        InitFunction = apiFunction.InitFunction;
        IsMetaFunction = apiFunction.IsMetaFunction;
      }
      if (string.IsNullOrEmpty(DisplayName)) {
        DisplayName = method.Name;
      }
      HelpAvailable = !string.IsNullOrEmpty(Description);

      // Each lambda parameter gets its order among the lambda parameters of the method.
      ParameterInfo[] parameters = method.GetParameters();
      Parameter = new ApiFunctionParameterDefinition[parameters.Length];
      int lambdaCount = 0;
      for (int i = 0; i < parameters.Length; i++) {
        Parameter[i] = new ApiFunctionParameterDefinition(parameters[i], lambdaCount);
        if (Parameter[i].IsLambdaParameter) {
          lambdaCount++;
        }
      }
      LambdaParameter = Parameter.Where(p => p.IsLambdaParameter).ToArray();
      ApiFunctionParameterDefinition last = Parameter.LastOrDefault();
      ParamsArrayType = last != null && last.IsParamsArray ? last.ParameterType : null;
    }

    public string InternName { get; private set; }

    public string JavascriptName { get; private set; }

    public MethodInfo Method { get; private set; }

    public string DisplayName { get; private set; }

    public string Description { get; private set; }

    public ApiFunctionParameterDefinition[] Parameter { get; private set; }

    /// <summary>
    /// Ohne ref-Parameter dieselben wie <see cref="Parameter"/>.
    /// </summary>
    public ApiFunctionParameterDefinition[] OriginalParameter {
      get { return Parameter; }
    }

    public ApiFunctionParameterDefinition[] LambdaParameter { get; private set; }

    /// <summary>
    /// Typ des ParamsArray-Parameters (letzter Parameter), sonst null.
    /// </summary>
    public Type ParamsArrayType { get; private set; }

    public Type ReturnType { get; private set; }

    public string ReturnDescription { get; private set; }

    public IApiFunctionCustomAttribute[] CustomAttributes { get; private set; }

    public Type InitFunction { get; set; }

    public bool IsMetaFunction { get; private set; }

    public bool HelpAvailable { get; private set; }

    /// <summary>
    /// Der Parameter an der Position; Positionen hinter dem letzten Parameter gehören zum ParamsArray,
    /// sonst null.
    /// </summary>
    public ApiFunctionParameterDefinition GetParameterDefinition(int index) {
      if (index >= 0 && index < OriginalParameter.Length) {
        return OriginalParameter[index];
      }
      if (index >= 0 && ParamsArrayType != null) {
        return OriginalParameter[OriginalParameter.Length - 1];
      }
      return null;
    }

    /// <summary>
    /// Ordnet nach InternName (ordinal).
    /// </summary>
    public int CompareTo(IApiFunctionDefinition other) {
      if (other == null) {
        return -1;
      }
      return string.CompareOrdinal(InternName, other.InternName);
    }
  }
}
