using CyroTix.Framework.TypeMapping;

namespace ZalroNor.Configuration
{
    public sealed class AppStackTypeMapper : TypeMapperAdapter
    {
        private static readonly AppStackTypeMapper Mapper = new AppStackTypeMapper();

        public static System.Type MapType(string typeName)
        {
            // Null means the assembly has no mapping. A mapped name that Type.GetType cannot
            // resolve or rejects also yields null.
            var type = Mapper.Map(typeName);
            System.Type result;

            if (type != null)
            {
                try
                {
                    result = System.Type.GetType(type);
                }
                catch (System.Exception)
                {
                    result = null;
                }
            }
            else
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Maps the type.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        protected override string MapType(string name, string assembly)
        {
            // Compares the lowercase names exactly, and any other assembly maps to null. For
            // example, "X" in "cyrotix.toolkitcs" becomes "X,cyrotix.toolkit.lib".
            if (assembly == "cyrotix.toolkitcs")
            {
                assembly = "cyrotix.toolkit.lib";
                return name + "," + assembly;
            }

            if (assembly == "cyrotix.dblayer.traditional")
            {
                assembly = "cyrotix.dblayer.traditional.lib";
                return name + "," + assembly;
            }
         
            return null;
        }
        
    }
}
