using System;
using ZalroNor.APIDefinition;
using ZalroNor.Attr;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Process.Lib.Util.CustomTuple;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Enums;

namespace CyroTix.Process.Lib.Brick
{
    /// <summary>
    /// Full description of a brick as the rule editor and type checker see it; Definition on the
    /// lightweight base leads here.
    /// </summary>
    public interface IBrickDefinition : ILightWeightBrickDefintion
    {
        string DisplayName { get; }

        string[] Categories { get; }

        IApiFunctionDefinition FunctionDefinition { get; }

        bool IsDeleteable { get; }

        /// <summary>
        /// This is the only visibility flag with a setter, so the category tree can be changed
        /// after the definition is built.
        /// </summary>
        bool IsVisibleInCategoryTree { get; set; }

        /// <summary>
        /// if not equal to zero, every argument till this, shown in the parameter details of the eval graph,
        /// will be treated as having one row.
        /// e.g. the multi language text method has 1 fixed with 1 optional argument. every other comes in a pair e.g.
        /// 
        ///  <eval:result type="System.String">VFM.ML.T(&quot;text&quot;, &quot;en-us&quot;, &quot;text&quot;, ...&quot;en-uk&quot;, &quot;text&quot;, ...&quot;en-antarc&quot;, &quot;text&quot;, ...)</eval:result>
        /// 
        /// Or more generally:
        /// 
        /// X1:Y1, X2:Y2, Y3:X4, ... 
        /// the parameter info will put X1:Y1 into one column, the next pair in the second, and after it it starts in the first column again.
        /// </summary>
        int OptionalArgumentClusterSize { get; set; }

        string Description { get; set; }

        /// <summary>
        /// Initializes the custom data. Is ususally only used in routing and csl. This creates the <see cref="CustomTupleListBuilder"/>
        /// </summary>
        Type InitFunction { get; set; }

        string Icon { get; set; }

        OuterBrickUiControl EvalGraphElementType { get; }

        int? PackageID { get; set; }

        WebExecutionSide Side { get; }

        CpsFlag Cps { get; }

        ContextUseFlag ContextUse { get; }

        RuleArgNames[] ContextSyncKeys { get; }

        string HelpUrl { get; }

        /// <summary>
        /// The checker is settable, so generic type checking can be attached after the definition
        /// exists.
        /// </summary>
        GenericBrick.IGenericCheck TypeChecker { get; set; }

        GenericBrick.ICustomLiteralVariableResulttypeHelper ResultHelper { get; }

        BrickUiControl UIElement { get; }

        Type ControlIcon { get; }

        /// <summary>
        /// Matches the Scope set in BrickDefinitionAttribute, for example BrickScope.Always on the
        /// overview page calls.
        /// </summary>
        BrickScope Scope { get; }
    }
}
