/*
 * Rewrites assembly names in type names, with one static instance for each direction. With
 * UsePclMapping off, only incoming names from System, System.*, mscorlib and WindowsBase are
 * rewritten, pinned to the version and token in the strings. With it on, incoming names from the
 * listed cyrotix assemblies get no rewrite, and other cyrotix assemblies get a .pcl.lib name with
 * the current product version. Outgoing names have those suffixes removed, and
 * System.Private.CoreLib becomes mscorlib. MapType returns null wherever no rule applies.
 */
using System;
using CyroTix.Framework.TypeMapping;
using CyroTix.Framework.Util;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter
{
  public sealed class WaveFormatterTypeMapper : TypeMapperAdapter
  {
    private static readonly WaveFormatterTypeMapper RemoteToLocal = new WaveFormatterTypeMapper(TypeMappingDirection.RemoteToLocal);
    private static readonly WaveFormatterTypeMapper LocalToRemote = new WaveFormatterTypeMapper(TypeMappingDirection.LocalToRemote);
    private readonly TypeMappingDirection _direction;

    /// <summary>
    /// One static flag for both instances and all threads, so setting it changes every later
    /// mapping.
    /// </summary>
    public static bool UsePclMapping { get; set; }

    private WaveFormatterTypeMapper(TypeMappingDirection direction)
    {
      _direction = direction;
    }

    /// <summary>
    /// This picks the instance for the direction; any other enum value throws.
    /// </summary>
    public static string Map(string typeName, TypeMappingDirection direction)
    {
      if (direction == TypeMappingDirection.LocalToRemote)
        return LocalToRemote.Map(typeName);

      if (direction == TypeMappingDirection.RemoteToLocal)
        return RemoteToLocal.Map(typeName);

      throw new ArgumentException("unsupported direction: " + direction);
    }

    protected override string MapType(string name, string assembly)
    {
      if (UsePclMapping == false)
      {
        if (_direction == TypeMappingDirection.RemoteToLocal)
        {
          // "System" needs its own exact check, since StartsWith("System.") only covers names such
          // as System.Core.
          if (assembly == "System")
            return name + ",System,Version=4.0.0.0,Culture=neutral,PublicKeyToken=b77a5c561934e089";
          if (assembly.StartsWith("System."))
            return name + "," + assembly + ",Version=4.0.0.0,Culture=neutral,PublicKeyToken=b77a5c561934e089";
          if (assembly == "mscorlib")
            return name + ",mscorlib,Version=4.0.0.0,Culture=neutral,PublicKeyToken=b77a5c561934e089";
          if (assembly == "WindowsBase")
            return name + ",WindowsBase,Version=4.0.0.0,Culture=neutral,PublicKeyToken=31bf3856ad364e35";
        }
      }
      else
      {
        if (_direction == TypeMappingDirection.RemoteToLocal)
        {
          // These listed assemblies get no rewrite, and they must be checked before the general
          // "cyrotix." rule below, which would otherwise rename them.
          if (assembly == "cyrotix.server.network.lib")
            return null;
          if (assembly == "cyrotix.deflib.core")
            return null;
          if (assembly == "cyrotix.deflib.access")
            return null;
          if (assembly == "cyrotix.toolkit.lib")
            return null;
          if (assembly == "cyrotix.framework.lib")
            return null;
          if (assembly == "cyrotix.opp.lib")
            return null;
          if (assembly == "cyrotix.multilang.lib")
            return null;
          if (assembly == "cyrotix.restricts.lib")
            return null;
          if (assembly == "cyrotix.dblayer.lib")
            return null;
          if (assembly == "cyrotix.appstack.lib")
            return null;
          if (assembly == "cyrotix.server.configuration.lib")
            return null;
          if (assembly == "cyrotix.server.dblayer.api.lib")
            return null;
          if (assembly == "cyrotix.server.coreapi.lib")
            return null;
          if (assembly == "cyrotix.package.lib")
            return null;
          if (assembly == "cyrotix.server.vfmapi.lib")
            return null;
          if (assembly == "cyrotix.db.connection.lib")
            return null;
          if (assembly == "cyrotix.rights.lib")
            return null;

          // This assembly gets its pcl name without the version and token that the general rule
          // adds.
          if (assembly == "cyrotix.selection.common")
          {
            assembly = "cyrotix.selection.pcl.common";
            return name + "," + assembly;
          }

          if (assembly.StartsWith("cyrotix."))
          {
            // For example, "cyrotix.foo.lib" becomes "cyrotix.foo.pcl.lib", and "cyrotix.foo"
            // becomes "cyrotix.foo.pcl.lib"; the version is read each call.
            if (assembly.EndsWith(".lib"))
              assembly = assembly.Substring(0, assembly.Length - 4) + ".pcl.lib";
            else
              assembly = assembly + ".pcl.lib";
            return name + "," + assembly + ",Version=" + VersionUtil.GetProductVersion() + ",Culture=neutral,PublicKeyToken=542f9b9a799e40ed";
          }
        }
        else
        {
          // This reverses the selection rename made for incoming names.
          if (assembly == "cyrotix.selection.pcl.common")
          {
            assembly = "cyrotix.selection.common";
            return name + "," + assembly;
          }
          if (assembly == "System.Private.CoreLib")
          {
            assembly = "mscorlib";
            return name + "," + assembly;
          }
          // Both suffixes are 8 characters long. Cutting 8 characters and adding ".lib" turns
          // "cyrotix.foo.pcl.lib" or "cyrotix.foo.lib.pcl" into "cyrotix.foo.lib".
          if (assembly.StartsWith("cyrotix.") && (assembly.EndsWith(".pcl.lib") || assembly.EndsWith(".lib.pcl")))
          {
            assembly = assembly.Substring(0, assembly.Length - 8) + ".lib";
            return name + "," + assembly;
          }
          // This is checked on the type name and reached only when no assembly rule above applied;
          // it replaces the whole string, assembly included.
          if (name == "System.MonoType")
            return "System.Type, mscorlib";
        }
      }
      return null;
    }
  }
}
