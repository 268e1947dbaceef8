/*
 * Describes a callable library function that runs a named script rule, plus a factory that loads
 * such descriptions for an install. The full constructor derives the intern name, display name and
 * parameters from the script's arguments. When deserialized with XmlSerializer, the ignored
 * Parameter and ReturnType are restored from TargetRuleArgumentStrings and ReturnTypeFullname.
 * Execute turns positional call values into a name/value list for AppRuntimeFactory and converts
 * the rule's result to ReturnType. Package, category, scope and visibility all live on one
 * BrickDefinitionAttribute, which CustomAttributes also exposes.
 */
using ZalroNor;
using ZalroNor.APIDefinition;
using ZalroNor.APIDefinition.Impl;
using ZalroNor.Compiler;
using ZalroNor.Configuration;
using CyroTix.BrickSDK1;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Framework.Session;
using CyroTix.Framework.Util;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Interpreter;
using CyroTix.Process.Lib.Interpreter.Blocks;
using CyroTix.Process.Lib.Interpreter.Miscellaneous;
using CyroTix.Process.Lib.Language;
using CyroTix.Process.Lib.Packages;
using CyroTix.Process.Lib.Server;
using CyroTix.Process.UI.API;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Serialization;
using ZalroNor.APIDefinitionFactory;
using ZalroNor.Context;
using CyroTix.Process.Lib.Language.Constraint.Impl;
using CyroTix.Process.Lib.Util;
using CyroTix.Process.Lib.Web;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Util;
using Tuple = System.Tuple;

namespace CyroTix.Process.Lib.Compiler.SpecialApiDefinitions
{
    [Serializable]
    [DebuggerDisplay("RuleCall: {InternName} / {TargetRuleFullname}")]
    public sealed class RuleCallApiDefinition : IApiFunctionDefinition

    {
        /// <summary>
        /// Backing store for Parameter. It stays null until the full constructor sets it or the
        /// getter builds it from TargetRuleArgumentStrings.
        /// </summary>
        private ApiFunctionParameterDefinition[] _parameter;
        /// <summary>
        /// Single attribute instance behind PackageId, Category, Scope and IsVisibleLibBrick.
        /// CustomAttributes holds this same instance, so those setters change what callers of
        /// CustomAttributes see.
        /// </summary>
        private readonly BrickDefinitionAttribute _brickDefinitionAttribute;
           private static readonly MethodInfo ExecuteCallbackMethodInfo;

        private static readonly MethodInfo ExecuteRuleOnServer;

        /// <summary>
        /// Resolves both target methods once per type, by name, on IBaseApiDefinitionScripting.
        /// GetDeclaredMethod throws AmbiguousMatchException if the interface declares more than one
        /// method with that name.
        /// </summary>
        static RuleCallApiDefinition()
        {

            ExecuteCallbackMethodInfo = typeof(IBaseApiDefinitionScripting).GetTypeInfo().GetDeclaredMethod(nameof(IBaseApiDefinitionScripting.ExecuteCallbackRule));
            ExecuteRuleOnServer = typeof(IBaseApiDefinitionScripting).GetTypeInfo().GetDeclaredMethod(nameof(IBaseApiDefinitionScripting.ExecuteRuleOnServer));

        }
        /// <summary>
        /// Defaults for a bare instance such as one built during deserialization: client-side,
        /// shown in the category tree under "Lib", and no lambda parameters.
        /// </summary>
        public RuleCallApiDefinition()
        {

            IsServerSideLib = false;
            _brickDefinitionAttribute = new BrickDefinitionAttribute {IsVisibleInCategoryTree = true, Categories = new string[] {"Lib"}};
            CustomAttributes = new IApiFunctionCustomAttribute[] {_brickDefinitionAttribute};
            
             
            LambdaParameter = Array.Empty<ApiFunctionParameterDefinition>();
        }

        public RuleCallApiDefinition(string installId, string scriptFullName,int packageId, IEnumerable<ScriptArgument> arguments, Type resultType, BrickScope scope, string uniqueId, bool isServerSideCall = false)
            : this()
        {
            TargetRuleFullname = scriptFullName;
            TargetRuleArgumentStrings = new List<ArgumentTuple>();
            UniqueLibId = uniqueId;
            List<ApiFunctionParameterDefinition> apiFunctionParameterDefinitions = new List<ApiFunctionParameterDefinition>();
            ReturnType = resultType;
            // A non-empty uniqueId gives a stable intern name, so "abc" yields "ExecuteRule_abc".
            // Otherwise the script name is used, for example "ExecuteRule_Pkg.Rules.Calc".
            if (String.IsNullOrEmpty(uniqueId))
            {
                InternName = "ExecuteRule_"+scriptFullName;
            }
            else
            {
                InternName = "ExecuteRule_" + uniqueId;
            }
            // Keeps the text after the last dot, so "Pkg.Rules.Calc" is shown as "Calc". A name
            // without a dot gives LastIndexOf -1, and adding 1 keeps the whole name.
            string displayName = scriptFullName.Substring(scriptFullName.LastIndexOf('.')+1);
            DisplayName = displayName;
            foreach (var tArgument in arguments)
            {
                Type argType = tArgument.Type;
                // Value types are made nullable so an argument can be left null. For example, int
                // becomes int?, while int? and reference types stay as they are.
                if (argType.IsValueType && argType != typeof(string))
                {
                    if (!argType.IsGenericType || argType.GetGenericTypeDefinition() != typeof(Nullable<>))
                    {
                        argType = typeof(Nullable<>).MakeGenericType(argType);
                    }
                }
                // Stores the shortened assembly-qualified name so the argument type survives
                // serialization and the Parameter getter can resolve it again.
                string typeName = argType.AssemblyQualifiedName ?? "";
                typeName = CyroTix.Toolkit.Util.Util.GetSimpleTypeName(typeName);
                TargetRuleArgumentStrings.Add(new ArgumentTuple(tArgument.Name, typeName,tArgument.IsOptional));
                apiFunctionParameterDefinitions.Add(new ApiFunctionParameterDefinition
                    (tArgument.Name, argType, false,null) { IsOptional = tArgument.IsOptional});
            }
            // Fills the cache directly, so Parameter returns these Type objects instead of
            // re-resolving the names.
            Parameter = apiFunctionParameterDefinitions.ToArray();
            PackageId = packageId;
            Scope = scope;
            // Definitions built here are hidden from the category tree, unlike the parameterless
            // default.
            _brickDefinitionAttribute.IsVisibleInCategoryTree = false;

            // A server-side call switches Method to ExecuteRuleOnServer and replaces the scope
            // argument with Gui alone.
            if (isServerSideCall)
            {
                IsServerSideLib = true;
                Scope = BrickScope.Gui;
            }
        }

        public string TargetRuleFullname { get; set; }
        public List<ArgumentTuple> TargetRuleArgumentStrings { get; set; }
        public string UniqueLibId { get; set; }
        /// <summary>
        /// A missing package id on the attribute reads as 0.
        /// </summary>
        public int PackageId
        {
            get
            {
                return _brickDefinitionAttribute.PackageId ?? 0;
            }
            set
            {
                _brickDefinitionAttribute.PackageId = value;
            }
        }

        /// <summary>
        /// Reads the first category, and First throws if Categories is empty. The setter replaces
        /// all categories with the single value.
        /// </summary>
        public string Category
        {
            get
            {
                return _brickDefinitionAttribute.Categories.First();
                
            }
            set
            {
                _brickDefinitionAttribute.Categories = new[] {value};
            }
        }

        public BrickScope Scope
        {
            get
            {
                return _brickDefinitionAttribute.Scope;
            }
            set
            {
                _brickDefinitionAttribute.Scope = value;
            }
        }

        public bool IsVisibleLibBrick
        {
            get
            {
                return _brickDefinitionAttribute.IsVisibleInCategoryTree;
            }
            set
            {
                _brickDefinitionAttribute.IsVisibleInCategoryTree = value;
            }
        }
        
        /// <summary>
        /// Always throws NotSupportedException, so these definitions cannot be ordered through
        /// CompareTo.
        /// </summary>
        public int CompareTo(IApiFunctionDefinition other)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Excluded from XML, so only the full constructor's isServerSideCall flag sets it true;
        /// the parameterless constructor sets it false.
        /// </summary>
        [XmlIgnore]
        public bool IsServerSideLib { get; private set; }

       

       /// <summary>
       /// Chooses the interface method the call is bound to: ExecuteRuleOnServer for server-side
       /// libs, ExecuteCallbackRule otherwise.
       /// </summary>
       [XmlIgnore]
        public MethodInfo Method {
            get
            {
                if (IsServerSideLib)
                {
                   return ExecuteRuleOnServer;
                } 
                return ExecuteCallbackMethodInfo;
            }
        }

        
        public string InternName
        {
            get;
            set;
        }
        
        public string DisplayName
        {
            get;
            set;
        }
        [XmlIgnore]
        public string Description
        {
            get;
            set;
        }
        [XmlIgnore]
        public ApiFunctionParameterDefinition[] Parameter
        {
            get{
                // Returns the cache when present, or null when there is neither a cache nor
                // argument strings. Otherwise it resolves each stored type name through the alias
                // collection, builds parameter definitions with their optional flags, and caches
                // the array. Later changes to TargetRuleArgumentStrings are therefore not picked
                // up.
                if (_parameter != null || TargetRuleArgumentStrings == null)
                {
                    return _parameter;
                }
                List<ApiFunctionParameterDefinition> list = new List<ApiFunctionParameterDefinition>();
                foreach (var tArg in TargetRuleArgumentStrings)
                {
                    var paramType = ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(tArg.TypeName);
                    var apiFunc = new ApiFunctionParameterDefinition(tArg.Name, paramType, false,
                        null) {IsOptional = tArg.IsOptional};
                    list.Add(apiFunc);
                }            
                _parameter = list.ToArray();
                return _parameter;  
            }
            set
            {
                _parameter = value;
            }
        }
        /// <summary>
        /// The same array as Parameter, including its lazy build.
        /// </summary>
        public ApiFunctionParameterDefinition[] OriginalParameter
        {
            get
            {
                return Parameter;
            }
        }
        [XmlIgnore]
        public ApiFunctionParameterDefinition[] LambdaParameter { get; private set; }
        [XmlIgnore]
        public Type ParamsArrayType { get; private set; }
        [XmlIgnore]
        public Type ReturnType
        {
            get; private set;
        }
        /// <summary>
        /// Serialized form of ReturnType. The getter shortens the assembly-qualified name and needs
        /// ReturnType to be set. The setter resolves the name and falls back to object when the
        /// name cannot be resolved.
        /// </summary>
        public string ReturnTypeFullname
        {
            get
            {
                return CyroTix.Toolkit.Util.Util.GetSimpleTypeName(ReturnType.AssemblyQualifiedName);
            }
            set
            {
                Type returnType = ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(value) ?? typeof(object);
                ReturnType = returnType;
            }
        }
        [XmlIgnore]
        public string ReturnDescription { get; private set; }

        [XmlIgnore]
        public IApiFunctionCustomAttribute[] CustomAttributes { get; private set; }

       

        [XmlIgnore]
        public string JavascriptName { get; private set; }
        [XmlIgnore]
        public Type InitFunction { get; set; }
        [XmlIgnore]
        public bool IsMetaFunction { get; private set; }
        [XmlIgnore]
        public bool HelpAvailable { get; private set; }

        /// <summary>
        /// Returns the parameter at index when it is in range. Past the end, a set ParamsArrayType
        /// maps extra arguments onto the last parameter, so with 2 parameters index 5 returns the
        /// second. Otherwise the result is null.
        /// </summary>
        public ApiFunctionParameterDefinition GetParameterDefinition(int index)
        {
            if (OriginalParameter != null && OriginalParameter.Length > index)
            {
                return OriginalParameter[index];
            }
            if (ParamsArrayType != null)
            {
                return OriginalParameter[OriginalParameter.Length - 1];
            }
            return null;
        }
        public Expression Compile(ICallSource source, ParameterExpression env, Expression[] parameter)
        {

            return null;
        }

        /// <summary>
        /// parameter[0] is the app context, or null if it is not an IAppContext. parameter[i+1] is
        /// the value for the i-th declared argument.
        /// </summary>
        public object Execute(object[] parameter)
        {

            var appContext = parameter.First() as IAppContext;
            
            // Only the context was passed, so the rule runs with no arguments.
            if (parameter.Length == 1)
            {
                object res =
                    AppRuntimeFactory.Instance()
                        .ExecuteBaseOrSubRule(TargetRuleFullname, appContext, Array.Empty<object>());
                 return CastToExpectedResultType(res, this.ReturnType);
            }
            else
            {
                // Builds a flat name/value list in declared argument order, so arguments a and b
                // called with 1 and 2 give ["a", 1, "b", 2]. parameter must hold at least one
                // value per declared argument after the context, or the index throws.
                List<object> arr = new List<object>();
                for (int i = 0; i < TargetRuleArgumentStrings.Count; i++)
                {
                    string name = TargetRuleArgumentStrings[i].Name;
                    object obj = parameter[i+1];
                    arr.Add(name);
                    arr.Add(obj);
                }
                // With no declared arguments, the rule runs with an empty array, as in the
                // context-only case.
                if (!arr.Any())
                {
                    object res =
                        AppRuntimeFactory.Instance()
                            .ExecuteBaseOrSubRule(TargetRuleFullname, appContext, Array.Empty<object>());
                     return CastToExpectedResultType(res, ReturnType);
                }
                else
                {
                    object res = AppRuntimeFactory.Instance()
                        .ExecuteBaseOrSubRule(TargetRuleFullname, appContext, arr.ToArray());
                    return CastToExpectedResultType(res, ReturnType);
                }
            }
        }

        /// <summary>
        /// Tries these steps in order: null gives the type's default, an exact type match is
        /// returned unchanged, then a cast registered in CastConstraint, then Convert.ChangeType
        /// for IConvertible values. Anything else is returned unchanged. For example, a long 5
        /// expected as int with no registered cast becomes int 5; ChangeType throws when a
        /// conversion is invalid.
        /// </summary>
        private object CastToExpectedResultType(object result, Type expectedReturnType)
        {
            if (result == null)
            {
                return GetDefaultValue(expectedReturnType);
            }
            if (expectedReturnType != result.GetType())
            {
                if (CastConstraint.Instance.CanCast(result.GetType(),expectedReturnType))
                {
                    string castName = CastConstraint.Instance.GetCast(result.GetType(),expectedReturnType);
                    // The cast is looked up by name in the interpreter's current scope stack and
                    // invoked with null as the first argument and the result as the second.
                    Tuple<object, MethodInfo> cast = ScriptInterpreter.Resolver.Resolve(castName,ScriptInterpreter.ScopeStack);
                    return cast.Item2.Invoke(cast.Item1, new[] {null, result});
                }
                
                if (result is IConvertible convertResult)
                {
                    return Convert.ChangeType(convertResult, expectedReturnType);
                }
            }
            return result;
        }

        /// <summary>
        /// Value types give their zero value, such as 0 for int or null for a nullable type;
        /// reference types give null.
        /// </summary>
        private object GetDefaultValue(Type t)
        {
            if (t.GetTypeInfo().IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            return null;
        }
    }

    /// <summary>
    /// Serializable description of one rule argument: its name, shortened type name and optional
    /// flag.
    /// </summary>
    [Serializable]
    public class ArgumentTuple
    {
        /// <summary>
        /// Defaults IsOptional to true to match DefaultValue(true). XmlSerializer leaves the
        /// element out when it is true, and XML without the element then reads back as true.
        /// </summary>
        public ArgumentTuple()
        {
            IsOptional = true;
        }

        public ArgumentTuple(string name, string typeName, bool isOptional)
        {
            Name = name;
            TypeName = typeName;
            IsOptional = isOptional;
        }
        public string Name { get; set; }
        public string TypeName { get; set; }
        [System.Xml.Serialization.XmlElement("IsOptional")]
        [System.ComponentModel.DefaultValue(true)]
        public bool IsOptional { get; set; }
    }

    public sealed class RulecallApiDefinitionFactory : IApiDefinitionFactory
    {
        /// <summary>
        /// The default scope covers Gui and Mobile.
        /// </summary>
        private BrickScope _scope = BrickScope.Gui | BrickScope.Mobile | BrickScope.Gui;
        public  BrickScope Scope
        {
            get {
                return _scope;
            }
            set {
                _scope = value;
            }
        }
        /// <summary>
        /// Keys the definitions by InternName. When two share an InternName, the one later in the
        /// loaded sequence replaces the earlier one.
        /// </summary>
        public IReadOnlyDictionary<string, IApiFunctionDefinition> CreateDefinitions(string installId)
        {
            SecurityToken.FromThread();
            var map = new Dictionary<string,IApiFunctionDefinition>();
            var def = CallableFactory.Call<IProcessApi>().LoadLibDefinitions(installId,Scope);
            foreach (var tDefinition in def)
            {
                map[tDefinition.InternName] = tDefinition;
            }
            return map;
        }
    }
}
