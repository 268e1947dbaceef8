using System;
using System.Collections.Generic;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// This class is the base class for all script blocks which will be created when parsing a script.
    /// </summary>
    public abstract class BlockAdapter
	{
        /// <summary>
        /// This method gets the source for this block and all inner blocks.
        /// </summary>
        /// <param name="sb">The script builder used to generate the script.</param>
        /// <param name="formatted">If set to <c>true</c> format the script as good as possible with tabs and new lines otherwise compress the script as much as possible.</param>
        protected abstract void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted);

        /// <summary>
        /// This method gets the source for this block and all inner blocks.
        /// </summary>
        /// <param name="sb">The script builder used to generate the script.</param>
        /// <param name="formatted">If set to <c>true</c> format the script as good as possible with tabs and new lines otherwise compress the script as much as possible.</param>
        public void GetFormatedSource(ScriptBuilder sb, bool formatted) {
            // Non-virtual entry point so every block is written through the same public call while
            // subclasses only supply the internal writer.
            GetFormatedSourceInternal(sb, formatted);
        }

        /// <summary>
        /// Gets the source for this block and all inner blocks.
        /// </summary>
        /// <value>The source for this block and all inner blocks.</value>
        public abstract string Source { get; }

        /// <summary>
        /// Gets the arguments of the block.
        /// </summary>
        /// <value>The arguments of the block.</value>
		public virtual BlockAdapter[] Arguments {get; internal set;}
        /// <summary>
        /// Gets the visible arguments of the block.
        /// </summary>
        /// <value>The visible arguments of the block.</value>
        public virtual BlockAdapter[] VisibleArguments { get { return Arguments; } }

        /// <summary>
        /// Provides a basic to string function.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string ToString()
        {
            return Source;
        }

        /// <summary>
        /// Gets the block properties.
        /// </summary>
        /// <value>
        /// The block properties.
        /// </value>
		public IBlockProperty[] Properties {get; protected set;}
        /// <summary>
        /// Gets a block property with the specific type.
        /// </summary>
        /// <typeparam name="T">The type of the block property to retrieve.</typeparam>
        /// <returns>The block property for the specified type.</returns>
        public T GetProperty<T>() where T : class, IBlockProperty
        {
            // A block built without properties has a null array; treat that the same as no match.
            if (Properties == null)
                return null;
            foreach(IBlockProperty prop in Properties)
            {
                // The first property assignable to T wins, so a base type request returns the
                // first subclass instance in array order.
                if (prop is T tProp)
                    return tProp;
            }
            return null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockAdapter"/> class.
        /// </summary>
        /// <param name="properties">The properties of the block.</param>
        protected BlockAdapter(IBlockProperty[] properties)
        {
            Properties = properties;
        }

        /// <summary>
        /// Generates the positional data for the specified BlockAdapter and all child blocks.
        /// </summary>
        /// <param name="treeRoot">The tree root.</param>
        /// <returns>The mappings position to block and block to position.</returns>
        public static Tuple<Dictionary<int, BlockAdapter>, Dictionary<BlockAdapter, int>> GeneratePositionalDataForTree(BlockAdapter treeRoot)
        {
            Dictionary<int, BlockAdapter> positionData = new Dictionary<int, BlockAdapter>();
            Dictionary<BlockAdapter, int> treeData = new Dictionary<BlockAdapter, int>();

            // Numbering starts at 1 for the root; children get consecutive numbers in depth-first
            // pre-order.
            int pos = 1;
            // A null root yields two empty maps rather than an exception.
            if (treeRoot == null)
                return new Tuple<Dictionary<int, BlockAdapter>, Dictionary<BlockAdapter, int>>(positionData, treeData);
            positionData.Add(pos, treeRoot);
            treeData.Add(treeRoot, pos);

            // A script root numbers its Root block directly instead of walking Arguments.
            if (treeRoot is ScriptBlock script)
            {
                pos = FillPositionalDataForTree(script.Root, pos, positionData, treeData);
            }
            else if (treeRoot.Arguments == null)
                return new Tuple<Dictionary<int, BlockAdapter>, Dictionary<BlockAdapter, int>>(positionData, treeData);
            else
            {
                foreach (BlockAdapter arg in treeRoot.Arguments)
                {
                    // At the top level a region's own block gets no number; only its inner block
                    // is numbered, unlike regions met deeper in the tree.
                    if (arg is RegionBlock region)
                    {
                        pos = FillPositionalDataForTree(region.Inner, pos, positionData, treeData);
                    }
                    else
                    {
                        pos = FillPositionalDataForTree(arg, pos, positionData, treeData);
                    }
                }
            }

            return new Tuple<Dictionary<int, BlockAdapter>, Dictionary<BlockAdapter, int>>(positionData, treeData);
        }

        /// <summary>
        /// Fills the positional data for the specified BlockAdapter/Tree and all child blocks.
        /// </summary>
        /// <param name="treeRoot">The tree root.</param>
        /// <param name="pos">The current position.</param>
        /// <param name="positionalDataForTree">The positional data for tree.</param>
        /// <param name="treeForPositionalData">The tree for positional data.</param>
        /// <returns>System.Int32.</returns>
        private static int FillPositionalDataForTree(BlockAdapter treeRoot, int pos, Dictionary<int, BlockAdapter> positionalDataForTree, Dictionary<BlockAdapter, int> treeForPositionalData) {
            // Null arguments are skipped without consuming a position.
            if (treeRoot == null)
                return pos;
            if (treeRoot is RegionBlock region) {
                // Deeper regions take a position themselves, then their inner block follows.
                pos++;
                positionalDataForTree.Add(pos, region);
                treeForPositionalData.Add(region, pos);
                if (region.Inner == null)
                    return pos;
                pos = FillPositionalDataForTree(region.Inner, pos, positionalDataForTree, treeForPositionalData);
                return pos;
            }
            else
            {
                pos++;
                positionalDataForTree.Add(pos, treeRoot);
                // Dictionary.Add throws if the same block instance appears twice in the tree, so
                // shared subtrees are not allowed.
                treeForPositionalData.Add(treeRoot, pos);
                if (treeRoot.Arguments == null)
                    return pos;
                foreach (var arg in treeRoot.Arguments) {
                    pos = FillPositionalDataForTree(arg, pos, positionalDataForTree, treeForPositionalData);
                }
                return pos;
            }
        }
    }
}
