using System;

namespace CyroTix.Process.UI.API
{
    /// <summary>
    /// The groups the base API's functions are listed in.
    /// </summary>
    public enum BaseApiDefinitionCategories
    {
        Literals,
        Addon,
        Fallback,
        Functional,
        FunctionsAggregators,
        FunctionsApplication,
        FunctionsArgumentHandling,
        FunctionsBooleansEqualness,
        FunctionsCasts,
        FunctionsConditionals,
        FunctionsDebugUnitTest,
        FunctionsDifferenceDates,
        FunctionsFlow,
        FunctionsFormat2,
        FunctionsList,
        FunctionsLogic,
        FunctionsMathematics,
        FunctionsNullAssertion,
        FunctionsProcesses,
        FunctionsRuleApi,
        FunctionsRules
    }

    /// <summary>
    /// Marks a method of the base API as a script function: its category, whether it takes the
    /// literal environment (extended arguments), and for named arguments whether each one gets
    /// its own evaluation state, given as pairs of argument name and flag (a name without flag
    /// counts as false).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class BaseApiDefinitionMemberAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseApiDefinitionMemberAttribute"/> class.
        /// </summary>
        public BaseApiDefinitionMemberAttribute(BaseApiDefinitionCategories category, bool useExtendedArgs = false, params object[] argumentStates)
        {
            Category = category;
            UseExtendedArgs = useExtendedArgs;
            ArgumentStates = argumentStates ?? new object[0];
        }

        public BaseApiDefinitionCategories Category { get; }

        public bool UseExtendedArgs { get; }

        /// <summary>
        /// Argument names, each optionally followed by its state flag.
        /// </summary>
        public object[] ArgumentStates { get; }
    }

    /// <summary>
    /// Gives a range of argument counts a base API function accepts, from the minimum to the
    /// maximum (-1 for any number); a function accepting several ranges carries one per range.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class BaseApiDefinitionOverloadAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseApiDefinitionOverloadAttribute"/> class.
        /// </summary>
        public BaseApiDefinitionOverloadAttribute(int minArgumentCount, int maxArgumentCount)
        {
            MinArgumentCount = minArgumentCount;
            MaxArgumentCount = maxArgumentCount;
        }

        public int MinArgumentCount { get; }

        /// <summary>
        /// The largest number of arguments; -1 for any number.
        /// </summary>
        public int MaxArgumentCount { get; }
    }

    /// <summary>
    /// Marks a base API function whose definition also serves arguments of another type (e.g. a
    /// comparison of doubles that serves Int32 too).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class BaseApiDefinitionSameAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseApiDefinitionSameAttribute"/> class.
        /// </summary>
        public BaseApiDefinitionSameAttribute(Type sameFor)
        {
            SameFor = sameFor;
        }

        public Type SameFor { get; }
    }
}
