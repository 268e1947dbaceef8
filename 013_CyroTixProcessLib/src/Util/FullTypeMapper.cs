/*
 * Turns a type name plus an assembly name into an assembly-qualified name. For a few known
 * assembly groups it appends version, culture and public-key token. An empty assembly is treated
 * as mscorlib, and "cyrotix." assemblies get the current product version. Any other assembly is
 * used unchanged, e.g. ("T", "Other") gives "T, Other".
 */
using System;
using CyroTix.Framework.TypeMapping;

namespace CyroTix.Process.Lib.Util
{
    public sealed class FullTypeMapper : TypeMapperAdapter
    {
        protected override string MapType(string name, string assembly)
        {
            string newAssembly = assembly;
            if (string.IsNullOrEmpty(newAssembly))
            {
                newAssembly = "mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

            }
            else if (newAssembly.StartsWith("cyrotix."))
            {
                newAssembly += ", Version=" + Toolkit.Util.Util.GetProductVersion() + ", PublicKeyToken=542f9b9a799e40ed, Culture=neutral";
            }
            else if (newAssembly.StartsWith("System."))
            {
                // This suffix starts with two spaces after the comma, unlike the other branches.
                newAssembly += ",  Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
            }
            else if (newAssembly == "PresentationCore" || newAssembly == "PresentationFramework" || newAssembly == "WindowsBase")
            {
                newAssembly += ", Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
            }

            return name + ", " + newAssembly;
        }
    }
}
