/*
 * Gives typed access to the strings embedded in this assembly under
 * CyroTix.Vfm.Common.Properties.Resources. Each property reads through a ResourceManager that is
 * created on first use and uses the culture held in Culture.
 */
namespace CyroTix.Vfm.Common.Properties
{
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
  internal class Resources
  {
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal Resources()
    {
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
      get
      {
        // Created on first access. If two threads access it first at the same time, each may build
        // one, and the last one stored is kept.
        if ((resourceMan == null))
        {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CyroTix.Vfm.Common.Properties.Resources", typeof(Resources).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
      get
      {
        // A null culture makes lookups use the current UI culture.
        return resourceCulture;
      }
      set
      {
        resourceCulture = value;
      }
    }
    
    internal static string COM
    {
      get
      {
        // Returns null when no COM entry exists for the culture or any of its fallbacks.
        return ResourceManager.GetString("COM", resourceCulture);
      }
    }
  }
}
