/*
 * Maps an implementation type to an object and returns it as a plain object.
 */
using System;

namespace ZalroNor.Configuration
{
    public interface IApiResolver
    {
        object ResolveApiObject(Type implType);
    }
}
