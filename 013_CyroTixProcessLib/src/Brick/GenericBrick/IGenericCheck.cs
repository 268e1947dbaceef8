using System;
using System.Collections.Generic;
using ZalroNor.APIDefinition.Impl;

namespace CyroTix.Process.Lib.Brick.GenericBrick
{
    public interface IGenericCheck
    {
        /// <param name="index">if the index is given, it checks only the input given on this index</param>
        /// <returns>
        /// null if everything is ok, otherweise input expected on this index
        /// 
        /// If the parameter is omitted, it generates for every wrong argument a new brick error.
        /// </returns>
        bool? CheckInput(FunctionAdapterInfo info, int? index = null);

        Type GetArgumentType(FunctionAdapterInfo info, int index);

        Type GetLambdaReturnType(FunctionAdapterInfo info, LambdaArgumentDefinition argumentDefinition = null);

        /// <summary>
        /// Gives the return type concrete based on the inputs.
        /// </summary>
        /// <param name="info">the source function on the graph</param>
        /// <returns>the type of the function</returns>
        Type CheckOutput(FunctionAdapterInfo info);

        /// <summary>
        /// The ref dictionaries collect generic type bindings by name and argument types by index;
        /// paramsType holds the element type of a params argument.
        /// </summary>
        bool GenerateFullGenericInformation(FunctionAdapterInfo info, ref Dictionary<string, Type> typeSettings, ref Dictionary<int, Type> indexSettings, ref Type paramsType);
    }
}
