/*
 * Exception type carrying no message, inner exception or extra data.
 */
using System;

namespace CyroTix.Package.Helper
{
    public class PackageVersionException : Exception
    {
        public PackageVersionException()
        {
        }
    }
}
