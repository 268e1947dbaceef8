/*
 * Value type bundling the per-slot input types that SimpleGenericHelper reads, plus optional
 * adapter types and a function identifier. The constructor stores the given list references as
 * they are, and default(FunctionAdapterInfo) leaves InputTypes null.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Process.Lib.Brick.GenericBrick
{
    public struct FunctionAdapterInfo
    {
        public FunctionAdapterInfo(List<Type> inputTypes, List<Type> adapterTypes = null, string functionIdentifier = null)
            : this()
        {
            InputTypes = inputTypes;
            InputAdapterTypes = adapterTypes;
            FunctionIdentifier = functionIdentifier;
        }

        public List<Type> InputTypes { get; private set; }

        public List<Type> InputAdapterTypes { get; private set; }

        public string FunctionIdentifier { get; private set; }
    }
}
