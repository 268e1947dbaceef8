/*
 * For a dll name and package id, gives the last-change time and the raw dll bytes.
 */
using System;

namespace ZalroNor.ServerAPI.DynamicResolver
{
    public interface IDynamicResolverApi
    {
        DateTime GetLastChange(String dll, int packageId);
        byte[] LoadDll(String dll, int packageId);
    }
}
