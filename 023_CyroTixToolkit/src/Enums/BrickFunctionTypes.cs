using System;

namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// Kinds of brick (function) definitions, each served by its own definition factory. A flag set, so caches of several kinds
    /// can be cleared at once.
    /// </summary>
    [Flags]
    public enum BrickFunctionTypes
    {
        /// <summary>
        /// Functions of the API.
        /// </summary>
        ApiFunction = 0x1,
        /// <summary>
        /// Functions of a specific API.
        /// </summary>
        ApiSpecificFunction = 0x2,
        /// <summary>
        /// Functions bound to a type.
        /// </summary>
        ApiTypeFunction = 0x4,
        /// <summary>
        /// Data mapping functions.
        /// </summary>
        ApiDataMappingFunction = 0x8,
        /// <summary>
        /// SQL functions.
        /// </summary>
        SqlFunction = 0x10,
        /// <summary>
        /// Bricks written by users.
        /// </summary>
        UserBrick = 0x20,
        /// <summary>
        /// External bricks.
        /// </summary>
        ExternBrick = 0x40,
        /// <summary>
        /// Settings (Svo) functions.
        /// </summary>
        Svo = 0x80,
        /// <summary>
        /// Rule calls.
        /// </summary>
        Rule = 0x100,
        /// <summary>
        /// Evaluated expressions.
        /// </summary>
        Eval = 0x200,
        /// <summary>
        /// All kinds.
        /// </summary>
        All = ApiFunction | ApiSpecificFunction | ApiTypeFunction | ApiDataMappingFunction | SqlFunction | UserBrick | ExternBrick | Svo | Rule | Eval,
    }
}
