namespace CyroTix.Server.VfmApi.Lib.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("CyroTix.Server.VfmApi.Lib.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }

            set
            {
                resourceCulture = value;
            }
        }

        internal static string css
        {
            get
            {
                return ResourceManager.GetString("css", resourceCulture);
            }
        }

        internal static string erb
        {
            get
            {
                return ResourceManager.GetString("erb", resourceCulture);
            }
        }

        internal static string js
        {
            get
            {
                return ResourceManager.GetString("js", resourceCulture);
            }
        }
    }
}
