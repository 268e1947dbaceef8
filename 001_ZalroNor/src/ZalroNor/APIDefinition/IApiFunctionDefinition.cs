using System;
using System.Reflection;
using ZalroNor.APIDefinition.Impl;
using CyroTix.BrickSDK1;

namespace ZalroNor.APIDefinition
{
    /// <summary>
    ///   Interface definition for API function metadata. 
    /// </summary>
    public interface IApiFunctionDefinition : IComparable<IApiFunctionDefinition>
    {
        /// <summary>
        ///   The the method name
        /// </summary>
        string InternName { get; }

        /// <summary>
        ///   Javascript name from remote API
        /// </summary>
        string JavascriptName { get; }

        /// <summary>
        ///   Gets a <see cref="MethodInfo"/> from a brick class which implements
        ///   the function represented by this API function definition.
        /// </summary>
        MethodInfo Method { get; }

        /// <summary>
        ///   Display name of the function. Corresponds to <see cref="CyroTix.BrickSDK1.BrickMethodAttribute"/>.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        ///   Description of the function which corresponds to the description
        ///   attribute or *Desc methodname appendix.
        /// </summary>
        string Description { get; }

        /// <summary>
        ///   Gets the function input parameter definitions.
        /// </summary>
        ApiFunctionParameterDefinition[] Parameter { get; }

        /// <summary>
        ///   Gets the original input parameter definitions. May be different from <see cref="Parameter"/>
        ///   when ref-parameters are used.
        /// </summary>
        ApiFunctionParameterDefinition[] OriginalParameter { get; }

        /// <summary>
        /// Gets definiton of lambda function in Parameter
        /// </summary>
        ApiFunctionParameterDefinition[] LambdaParameter { get; }

        /// <summary>
        ///   paramsToArray
        /// </summary>
        Type ParamsArrayType { get; }

        /// <summary>
        ///   Gets the function return values type.
        /// </summary>
        Type ReturnType { get; }

        /// <summary>
        ///   Provides the description of the return value.
        /// </summary>
        string ReturnDescription { get; }

        /// <summary>
        ///   Additional attributes found in a functions metadata
        /// </summary>
        IApiFunctionCustomAttribute[] CustomAttributes { get; }

        /// <summary>
        ///   Gets the type of an initialization method.
        /// </summary>
        Type InitFunction { get; set; }

        /// <summary>
        ///   Specifies whether this function is meta fnction.
        /// </summary>
        bool IsMetaFunction { get; }

        /// <summary>
        /// True when help content exists for this function. It sits next to IsMetaFunction and the
        /// parameter lookups, so callers can check it before offering help.
        /// </summary>
        bool HelpAvailable { get; }

        /// <summary>
        /// Gets parameter definition by position.
        /// </summary>
        /// <param name="index">The position.</param>
        /// <returns>Determined parameter definition.</returns>
        ApiFunctionParameterDefinition GetParameterDefinition(int index);
    }
}
