/*
 * Holds every setting of one brick: display data, categories, scope, context use and helper
 * objects. It is filled either through property setters or from an API function plus its
 * BrickDefinitionAttribute. The attribute constructor takes names, description and init type from
 * the function, and UI, scope and context settings from the attribute. It then creates a type
 * checker and, for custom literals, a result helper by reflection. The class also acts as its own
 * lightweight definition by returning itself from Definition.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using ZalroNor.Attr;
using CyroTix.BrickSDK1.Attr;
using ZalroNor.Context;
using ZalroNor.V72.General;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Process.Lib.Brick.GenericBrick;
using CyroTix.Process.Lib.Language.Impl;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Framework.Session;
using CyroTix.Framework.Util;
using CyroTix.Toolkit.Consts;
using ZalroNor.APIDefinition;

namespace CyroTix.Process.Lib.Brick.Impl
{
    [Serializable]
    [DebuggerDisplay("{InternName}")]
    public class BrickDefinition : IBrickDefinition, ILightWeightBrickDefintion
    {
        public BrickDefinition()
        {
        }

        public BrickDefinition(IApiFunctionDefinition apiFunction, BrickDefinitionAttribute custAttr)
        {
            DisplayName = apiFunction.DisplayName;
            // NotSet falls back to the generic API-function control, the same one the factory's
            // fallback path uses.
            UIElement = custAttr.Control == BrickUiControl.NotSet
                ? BrickUiControl.CmdAPIFunction
                : custAttr.Control;
            ControlIcon = custAttr.ControlIcon;
            Icon = custAttr.Icon;
            Categories = custAttr.Categories;
            FunctionDefinition = apiFunction;
            IsVisibleInCategoryTree = custAttr.IsVisibleInCategoryTree;
            Description = apiFunction.Description;
            InternName = apiFunction.InternName;
            IsDeleteable = custAttr.IsDeleteable;
            InitFunction = apiFunction.InitFunction;
            Scope = custAttr.Scope;
            PackageID = custAttr.PackageId;
            Side = custAttr.Side;
            Cps = custAttr.Cps;       
            ContextUse = custAttr.ContextUse;
            ContextSyncKeys = custAttr.ContextReadKeys;
            // Left unset, EvalGraphElementType keeps its default enum value.
            if (custAttr.EvalGraphElement != OuterBrickUiControl.NotSet)
            {
                EvalGraphElementType = custAttr.EvalGraphElement;
            }
            // Type checker choice: an attribute type implementing IGenericCheck is created with
            // its parameterless constructor. Otherwise a generic method gets a SimpleGenericHelper
            // built from its MethodInfo. Otherwise TypeChecker stays null. An attribute type that
            // isn't an IGenericCheck falls through to the generic-method check.
            if (custAttr.TypeChecker != null
                && typeof(IGenericCheck).GetTypeInfo().IsAssignableFrom(custAttr.TypeChecker.GetTypeInfo()))
            {
                TypeChecker = (IGenericCheck)Activator.CreateInstance(custAttr.TypeChecker);
            }
            else
            {
                if (apiFunction.Method != null)
                {
                    if (apiFunction.Method.GetGenericArguments().Any())
                    {
                        TypeChecker = (IGenericCheck)Activator.CreateInstance(typeof(SimpleGenericHelper), apiFunction.Method);
                    }
                }
            }

            // A result helper is created only when the init type is exactly FunctionCustomLiteral
            // and the attribute names a helper type.
            if (this.InitFunction == typeof(FunctionCustomLiteral))
            {
                if (custAttr.ResultHelper != null)
                {
                    this.ResultHelper = (ICustomLiteralVariableResulttypeHelper)Activator.CreateInstance(custAttr.ResultHelper);
                }
            }
        }

        public BrickDefinition(MethodInfo methodInfo)
        {
        }

        #region ILightWeightBrickDefintion Members

        /// <summary>
        /// Friendly Designname
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Path as String
        /// </summary>
        private string[] _categories;
        public string[] Categories
        {
            // Never returns null: an unset or null-assigned list reads as a single Program
            // category, and that array is then kept.
            get => _categories ?? (_categories = new[] { "Program" });
            set => _categories = value;
        }

        /// <summary>
        /// Reference too the API Function
        /// </summary>
        public IApiFunctionDefinition FunctionDefinition { get; set; }

        /// <summary>
        /// true is this Brick can be deleted
        /// </summary>
        public bool IsDeleteable { get; set; }

        /// <summary>
        /// Is visible in category Tree or Brick Menu
        /// </summary>
        public bool IsVisibleInCategoryTree { get; set; }

        /// <summary>
        /// Number of Arguments in the Intern
        /// </summary>
        public int InternArgumentCount { get; set; }

        /// <summary>
        /// Anzahl Optional Arguments Rule
        ///
        /// e.g 2
        ///
        /// (1 | 2 | 3 | 4 | 5 ...]
        /// </summary>
        public int OptionalArgumentClusterSize { get; set; }

        /// <summary>
        ///  InternName friendly name too Brickdeffinition
        /// </summary>
        public string InternName { get; set; }

        /// <summary>
        /// function Description as string
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Init Type
        /// </summary>
        public Type InitFunction { get; set; }

        /// <summary>
        /// micro service id
        /// </summary>
        public int? PackageID { get; set; }

        public bool IsJsCodeAutoGenerated { get; set; }

        public CyroTix.BrickSDK1.Attr.ContextUseFlag ContextUse { get; set; }

        public RuleArgNames[] ContextSyncKeys { get; set; }
        public string HelpUrl
        {
            get
            {
                // Each read calls IAdminApi for the server version and uses only its minor number.
                // For example, minor 4, language en, first category Coding and display name Add
                // give help/f1?branch=4&lang=en&brkpath=Coding&brkname=Add. Values are inserted as
                // they are, and an empty Categories array makes First throw.
                int branchVersion = CallableFactory.Call<IAdminApi>().GetServerVersion().Minor;
                string lang = SecurityToken.FromThread().UiLanguage; // using UI language
                string brkpath = Categories.First();
                string brkname = DisplayName;
                string helpUrl = string.Format(
                    "help/f1?branch={0}&lang={1}&brkpath={2}&brkname={3}",
                    branchVersion, lang, brkpath, brkname);
                return helpUrl;
            }
        }

        /// <summary>
        /// Lets a full definition stand wherever a lightweight one is expected, without wrapping
        /// it.
        /// </summary>
        public IBrickDefinition Definition => this;
        #endregion

        #region IBrickDefinition Members

        private string _icon;

        public string Icon
        {
            get => _icon;
            // Null or empty maps to default, but the getter returns null if the setter never ran,
            // as with the parameterless constructor.
            set => _icon = string.IsNullOrEmpty(value) ? "default" : value;
        }

        public BrickUiControl UIElement { get; set; }

        public Type ControlIcon { get; set; }

        public OuterBrickUiControl EvalGraphElementType { get; set; }
        public BrickScope Scope { get; set; }
        public WebExecutionSide Side { get; set; }
        public CpsFlag Cps { get; set; }

        public IGenericCheck TypeChecker { get; set; }

        /// <summary>
        /// Set only by the attribute constructor; null otherwise.
        /// </summary>
        public ICustomLiteralVariableResulttypeHelper ResultHelper { get; private set; }

        #endregion
    }
}
