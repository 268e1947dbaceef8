/*
 * Wraps one supervisor-option editor (an SvoBrickInfo) as a callable API function definition. The
 * constructor works out everything up front: intern and display names, a description that includes
 * the package name, the parameter list ending in an optional locale, the category attribute, and
 * which static SvoWrapper method to call. Compile builds an expression tree that calls that
 * method, and Execute invokes it through reflection. Both pass the same six values in the same
 * order: environment, target string, package id, the optional editor argument, the locale and a
 * null configuration model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ZalroNor.APIDefinition;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.APIDefinition.Impl;
using ZalroNor.Compiler;
using CyroTix.BrickSDK1;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Package.Package;
using CyroTix.Package.Server;
using CyroTix.Process.Lib.Language.Impl;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Util;

namespace CyroTix.Process.Lib.SVO {
    [Serializable]
    public sealed class SvoApiDefinition : IApiFunctionDefinition, IComparable<IApiFunctionDefinition>, IExpressionCompiler, IExecutableDefinition {
        /// <summary>
        /// Matches every run of characters other than ASCII letters, digits and underscore, so
        /// parameter names are reduced to identifier characters.
        /// </summary>
        private static readonly Regex SpecialCharactersRegex = new Regex("[^a-zA-Z0-9_]+", RegexOptions.Compiled);
        private readonly int _packageId;
        private readonly string _targetString;
        /// <summary>
        /// True when the editor declares at least one argument. Compile and Execute use it to
        /// decide whether parameter[1] is the editor argument or the locale.
        /// </summary>
        private readonly bool _hasAdditionalArgument;

        public SvoApiDefinition(string installId, int packageId, SvoBrickInfo editor) {
            _packageId = packageId;
            // A null or empty BrickInternName falls back to a name generated from the package id
            // and target string, e.g. "GetSVO_12_a__b_c_Int32".
            InternName = (editor.BrickInternName==null || editor.BrickInternName.Equals(string.Empty))?CreateInternName(packageId, editor): editor.BrickInternName;
            // The display name is chosen in this order: BrickName, then the editor's DisplayName,
            // then the literal "NoName".
            DisplayName = string.IsNullOrEmpty(editor.BrickName)? (string.IsNullOrEmpty(editor.DisplayName)?"NoName": editor.DisplayName) : editor.BrickName;
            
            // The package name starts out as the package id in invariant form, e.g. "42", and
            // stays that way unless the lookup below finds a configured name.
            String packageName = _packageId.ToString(CultureInfo.InvariantCulture);

            // The package configuration is only looked up when Util.IsLanrono() returns false. A
            // null result, a missing id or a null entry all keep the numeric name.
            if (!Toolkit.Util.Util.IsLanrono()) {
                ReadOnlyDictionary<int, CyroTix.Package.Package.Config> allPackages = CallableFactory.Call<IPackageApi>().GetAllPackageConfigs(installId, true);
                if (allPackages != null) {
                    CyroTix.Package.Package.Config packageConfig;
                    if (allPackages.TryGetValue(_packageId, out packageConfig)) {
                        if (packageConfig != null) {
                            packageName = packageConfig.Name;
                            // Dots become "|~", e.g. "Mail.Core" becomes "Mail|~Core", so the
                            // package name adds no separators to the dot-joined category path
                            // built below.
                            packageName = packageName.Replace(".","|~");
                        }
                    }
                }
            }
            
            // A null MultiToolTip is treated as an empty string, so the editor's DisplayName is
            // used as the description instead.
            var description = (editor.MultiToolTip??new MultiLangString("",false)).ToString();
            Description = string.IsNullOrEmpty(description) ? editor.DisplayName : description;
            // The translated package label and name are appended, joined by " - " only when some
            // text is already there. For example, an empty tooltip with DisplayName "Timeout" and
            // package "Mail" gives "Timeout - <label>: Mail".
            Description += ((string.IsNullOrEmpty(Description))? "":" - ")
                                  + LangHelper.T("731#Paket") + ": " + packageName;




            ReturnType = editor.ReturnType;

            // A null or empty argument list counts as having no additional argument.
            Type[] argTypes = editor.Arguments?.Select(n => n.GetArgumentType()).ToArray();
            if (argTypes == null || argTypes.Length == 0) {
                _hasAdditionalArgument = false;
            }
            else {
                _hasAdditionalArgument = true;
            }
            
            // This is a different test from the one used for InternName. A non-empty
            // BrickInternName selects GetClassicSvoGenValueBrick; otherwise
            // GetOptionValueWithPackageIdBrick is used. Both must accept the six arguments built
            // by Compile and Execute.
            if(!string.IsNullOrEmpty(editor.BrickInternName)) {
                Method = typeof(SvoWrapper).GetTypeInfo().GetDeclaredMethod("GetClassicSvoGenValueBrick");
            } else {
                Method = typeof(SvoWrapper).GetTypeInfo().GetDeclaredMethod("GetOptionValueWithPackageIdBrick");
            }
            
            _targetString = editor.TargetString;

            List<ApiFunctionParameterDefinition> parmList = new List<ApiFunctionParameterDefinition>();
            if (editor.Arguments != null) {
                foreach (EditorArgumentDefinition arg in editor.Arguments) {
                    // Each editor argument becomes a parameter. Its name is stripped to identifier
                    // characters, e.g. "my-arg 1" becomes "myarg1", and its default comes from the
                    // argument's context source id, type and fallback value.
                    parmList.Add(new ApiFunctionParameterDefinition(RemoveSpecialCharacters(arg.Name),
                        arg.GetArgumentType(),
                        false,
                        null
                    ) {
                        IsOptional = arg.IsOptional,
                        DefaultValue = new DefaultContextSourceAttribute(
                         arg.DefaultContextSourceId, arg.GetArgumentType(), arg.DefaultContextSourceFallbackValue),
                        DefaultArgumentBrick = arg.DefaultArgumentBrick,
                        Description = arg.Tooltip
                    });
                }
            }

            // The locale parameter is always appended last. It is optional, and its default is the
            // brick "LhStateTableApi_CurrentUserLocale", so an editor with one argument ends up
            // with two parameters.
            string name = "locale";
            string description2 = LangHelper.T("9463#Spracheinstellung");
            parmList.Add(new ApiFunctionParameterDefinition(name, typeof(string),
                false,
                null
            ) {
                IsOptional = true,
                DefaultArgumentBrick = "LhStateTableApi_CurrentUserLocale",
                Description = description2
            });

            Parameter = parmList.ToArray();

            string categoryString = "";
            editor.CategoryStringList.Reverse();
            // Each non-empty category entry is appended with a leading dot, e.g. entries "General"
            // then "Mail" give ".General.Mail". An empty or all-empty list adds nothing.
            foreach (string curr in editor.CategoryStringList) {
                if (!string.IsNullOrEmpty(curr)) {
                    categoryString = categoryString + "." + curr;
                }
            }
            string categoryTreeForPrivadorBrickManager = "Options.Supervisoroptions." + packageName + categoryString;
            // Collapses any doubled dot in the joined path into one.
            categoryTreeForPrivadorBrickManager = categoryTreeForPrivadorBrickManager.Replace("..", ".");
            // A single server-side BrickDefinitionAttribute places the function in the category
            // tree. It is visible there unless the editor is marked IsBrickInVisible.
            CustomAttributes = new IApiFunctionCustomAttribute[] {
                new BrickDefinitionAttribute() {
                    Categories = new[] { categoryTreeForPrivadorBrickManager },
                    IsVisibleInCategoryTree =  !editor.IsBrickInVisible,
                    PackageId = _packageId,
                    Side = WebExecutionSide.Server
                }
            };

        }

        /// <summary>
        /// Appends "_" plus the simple type name for each type, e.g. Int32 and String give
        /// "_Int32_String". A null sequence gives an empty string.
        /// </summary>
        private static string CreateArgumentDeclaration(IEnumerable<Type> argumentTypes) {
            StringBuilder buffer = new StringBuilder();
            if (argumentTypes != null) {
                foreach (Type curr in argumentTypes) {
                    buffer.Append("_");
                    buffer.Append(curr.Name);
                }
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Builds "GetSVO_&lt;packageId&gt;_&lt;target&gt;" with "#" as "__", "." as "_" and "," as
        /// "___", then adds one "_&lt;TypeName&gt;" per argument. For example, package 12, target
        /// "a#b.c" and one Int32 argument give "GetSVO_12_a__b_c_Int32".
        /// </summary>
        public static string CreateInternName(int packageId, SvoBrickInfo info) {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("GetSVO_");
            buffer.Append(packageId.ToString(CultureInfo.InvariantCulture));
            buffer.Append("_");
            buffer.Append((info.TargetString.Replace("#", "__").Replace(".", "_").Replace(",", "___")));
            if (info.Arguments == null) {
                return buffer.ToString();
            }
            Type[] argTypes = info.Arguments.Select(n => n.GetArgumentType()).ToArray();
            buffer.Append(CreateArgumentDeclaration(argTypes));
            return buffer.ToString();
        }

        
        /// <summary>
        /// Follows the same naming scheme as the SvoBrickInfo overload, so an editor and its brick
        /// info with equal target strings and arguments get equal names.
        /// </summary>
        public static string CreateInternName(int packageId, Editor editor)  {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("GetSVO_");
            buffer.Append(packageId.ToString(CultureInfo.InvariantCulture));
            buffer.Append("_");
            buffer.Append((editor.TargetString.Replace("#", "__").Replace(".", "_").Replace(",", "___")));
            if (editor.Arguments == null) {
                return buffer.ToString();
            }
            Type[] argTypes = editor.Arguments.Select(n => n.GetArgumentType()).ToArray();
            buffer.Append(CreateArgumentDeclaration(argTypes));
            return buffer.ToString();
        }

        public string JavascriptName
        {
            get
            {
                // Uses a different mapping from CreateInternName: "#", "." and "-" each become a
                // single "_", and commas are kept. This name therefore does not generally equal
                // InternName.
                return "GetSVO_" + _packageId.ToString(CultureInfo.InvariantCulture)+ "_" + _targetString.Replace("#", "_").Replace(".", "_").Replace("-", "_");
            }
        }
        public MethodInfo Method
        {
            get;
            private set;
        }
        
        public string InternName {
            get;private set;
        }

        public string DisplayName {
            get;
            private set;
        }

        public string Description {
            get;
            private set;
        }   

        public ApiFunctionParameterDefinition[] Parameter {
            get;
            private set;
        }    

        public ApiFunctionParameterDefinition[] OriginalParameter {
            get {      
                return Parameter;
            }        
        }

        public ApiFunctionParameterDefinition[] LambdaParameter {
            get {

                // Always an empty array.
                return new ApiFunctionParameterDefinition[0];
            }
        }

        public Type ParamsArrayType
        {
            get
            {
                return null;
            }
        }

        public Type ReturnType {
            get;
            private set;
        }

        public string TargetString {
            get {
                return _targetString;
            }
        } 
        public string ReturnDescription {
            get {
                return LangHelper.T("9462#Konstanter Wert");
            }
        }

        public IApiFunctionCustomAttribute[] CustomAttributes {
            get;
            private set;
        }

        public Type InitFunction
        {
            get
            {
                return typeof(FunctionCall);
            }
            set
            {
                // The initializer type is fixed to FunctionCall, and any attempt to set it throws
                // NotSupportedException.
                throw new NotSupportedException("InitFunction cannot changed");
            }
        }

        public bool IsMetaFunction {
            get
            {
                return false;
            }
        }

        public bool HelpAvailable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the parameter at the index when it is in range. Because ParamsArrayType is
        /// always null here, any index past the end gives null.
        /// </summary>
        public ApiFunctionParameterDefinition GetParameterDefinition(int index) {
            if (OriginalParameter != null && OriginalParameter.Length > index) {
                return OriginalParameter[index];
            }

            if (ParamsArrayType != null) {
                return OriginalParameter[OriginalParameter.Length - 1];
            }
            return null;
        }


        public int CompareTo(IApiFunctionDefinition other) {
            SvoApiDefinition castOther = other as SvoApiDefinition; 
            if (castOther == null) {
                return -1;
            }
            // The operands are swapped, so SvoApiDefinitions sort in descending ordinal order of
            // intern name. Any other kind of definition always compares as -1.
            return string.CompareOrdinal(castOther.InternName, this.InternName);
        }

        private static string RemoveSpecialCharacters(string str) {
            return SpecialCharactersRegex.Replace(str, "");
        }

        /// <summary>
        /// Builds a static call to Method with these arguments: the environment, the target string
        /// and package id as constants, the editor argument or a null object, the locale, and a
        /// null configuration model. Compiling does not execute the call.
        /// </summary>
        public Expression Compile(ICallSource source,ParameterExpression env, Expression[] parameter)
        {
            try
            {
                List<Expression> args = new List<Expression> { env };


                args.Add(Expression.Constant(_targetString));
                args.Add(Expression.Constant(_packageId));

               
                // When an editor argument exists, it is parameter[1] and the locale is
                // parameter[2]. Otherwise parameter[1] is the locale. For example, an editor
                // without arguments and two parameters gives (env, target, id, null, parameter[1],
                // null).
                if (parameter != null && parameter.Length > 1)
                {
                    if (_hasAdditionalArgument)
                    {
                        // The argument is converted to object to match the object-typed null
                        // passed in the other branches.
                        args.Add(Expression.Convert(parameter[1], typeof(object)));
                        args.Add(parameter[2]);
                    }
                    else
                    {
                        args.Add(Expression.Constant(null, typeof(object)));
                        args.Add(parameter[1]);
                    }
                }
                else
                {
                    // With no caller parameters beyond the first, the locale is the constant "de".
                    args.Add(Expression.Constant(null, typeof(object)));
                    args.Add(Expression.Constant("de"));
                }


                // The null constant is typed as DynamicConfigurationModel so Expression.Call can
                // match the method's last parameter.
                args.Add(Expression.Constant(null,typeof(DynamicConfigurationModel)));

                return Expression.Call(null, Method, args.ToArray());
            }
            catch (System.Exception e)
            {
                // The failure is logged and then rethrown with throw;, which keeps the original
                // stack trace.
                LogWrapper.LogException(e, "unable to compile SvoApiDefinition", LogCategories.None);
                throw;
            }
        }

        public object Execute(object[] parameter)
        {
            // Execute builds the same argument order as Compile, but the environment slot is null
            // and the values are passed directly rather than as expressions.
            List<object> args = new List<object>() ;

            //same as in compile
            args.Add(null);
            args.Add(_targetString);
            args.Add(_packageId);

            if (parameter != null && parameter.Length > 1)
            {
                if (_hasAdditionalArgument)
                {
                    args.Add(parameter[1]);
                    args.Add(parameter[2]);
                }
                else
                {
                    args.Add(null);
                    args.Add(parameter[1]);
                }
            }
            else
            {
                args.Add(null);
                args.Add("de");
            }

            args.Add(null);
            // This is a static reflective call, so an exception thrown inside the target method
            // reaches the caller wrapped in a TargetInvocationException.
            return Method.Invoke(null, args.ToArray());
        } 
    }
}
