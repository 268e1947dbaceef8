/*
 * Declares one entry point that runs with an object array of parameters and returns an object.
 */
using System;

namespace ZalroNor.Compiler
{
    public interface IExecutableDefinition
    {
        Object Execute(Object[] parameter);
    }
}
