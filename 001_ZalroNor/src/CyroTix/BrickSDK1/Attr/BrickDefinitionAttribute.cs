using System;
using ZalroNor.Attr;
using CyroTix.Toolkit.Consts;

namespace CyroTix.BrickSDK1.Attr
{
    /// <summary>
    /// Describes a brick for the rule designer; defaults make it deletable, visible in the toolbox
    /// tree, producing output, and in scope always.
    /// </summary>
    [Serializable]
    public class BrickDefinitionAttribute : Attribute, IApiFunctionCustomAttribute, IComparable<IApiFunctionCustomAttribute>
    {
        private static readonly string[] NoCategories = new string[0];

        public BrickScope Scope { get; set; } = BrickScope.Always;

        public BrickDefinitionAttribute()
        {
            HasOutput = true;
            IsDeleteable = true;
            IsVisibleInCategoryTree = true;
        }

        /// <summary>
        ///     Brick for the given scope, executed on the given side.
        /// </summary>
        public BrickDefinitionAttribute(BrickScope scope, WebExecutionSide side)
            : this()
        {
            Scope = scope;
            Side = side;
        }

        /// <summary>
        ///     Whether or not the brick is deleteable in the vfm manager's designer
        /// </summary>
        public Boolean IsDeleteable { get; set; }

        /// <summary>
        ///     Whether or not the brick is visible in the vfm manager's toolbox tree
        /// </summary>
        public Boolean IsVisibleInCategoryTree { get; set; }

        /// <summary>
        ///     The UiControl contributed to the Visual Eval Graph at design time
        /// </summary>
        public OuterBrickUiControl EvalGraphElement { get; set; }

        /// <summary>
        ///     The UiControl contributed to the VfmManager tree and the parent elements' brick lists when the brick is selected
        ///     for editing
        /// </summary>
        /// <seealso cref="ZalroNor.Attr.OuterBrickUiControl" />
        /// <seealso cref="ZalroNor.Attr.BrickUiControl" />
        public BrickUiControl Control { get; set; }

        public Type MappingStrategy { get; set; }
        public ContextUseFlag ContextUse { get; set; }
        public CpsFlag Cps { get; set; }
        public Boolean HasOutput { get; set; }
        public String Icon { get; set; }
        public RuleArgNames[] ContextReadKeys { get; set; }

        public System.Type ControlIcon { get; set; }
        /// <summary>
        /// Reading requires ControlIcon to be set; writing resolves the name through Type.GetType
        /// and stores null when the type cannot be found.
        /// </summary>
        public string ControlIconTypeName { get => ControlIcon.FullName; set => ControlIcon = System.Type.GetType(value); }

        public string[] Categories
        {
            // Never returns null: an unset list reads as a shared empty array.
            get => _categories ?? NoCategories;
            set => _categories = value;
        }

        public Nullable<Int32> PackageId { get; set; }

        private Type _typeChecker;

        public System.Type TypeChecker
        {
            get => _typeChecker;
            set => _typeChecker = value;
        }

        private Type _resultHelper;
        public Type ResultHelper
        {
            get => _resultHelper;
            set => _resultHelper = value;
        }
        
        public WebExecutionSide Side { get; set; }

        private string[] _categories;

        #region IComparable<IApiFunctionCustomAttribute>

        /// <summary>
        /// Orders by Control, then HasOutput with false before true; Control must be non-null on
        /// this instance. Any other attribute type sorts after this one.
        /// </summary>
        public int CompareTo(IApiFunctionCustomAttribute other)
        {
            if (other is BrickDefinitionAttribute)
            {
                BrickDefinitionAttribute o = other as BrickDefinitionAttribute;
                var i = Control.CompareTo(o.Control);
                if (i != 0)
                {
                    return i;
                }

                i = HasOutput.CompareTo(o.HasOutput);
                return i;
            }

            return -1;
        }

        #endregion
    }
}
