/*
 * Holds a static array of assembly display names that share a neutral culture and one public key
 * token and carry no version.
 */
namespace ZalroNor.Configuration
{
    public class WebSection
    {
        /// <summary>
        /// The readonly modifier stops the field from being reassigned, but the array elements can
        /// still be overwritten at runtime. Each entry lacks a Version part, so it does not pin any
        /// single assembly version.
        /// </summary>
        public static readonly string[] EnumAssemblies = new string[]
        {
			"cyrotix.dblayer.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.multilang.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.rights.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.toolkit.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.deflib.access, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.deflib.core, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.vfm.common, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.selection.common, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.dms.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.navigator.lib, Culture=neutral, PublicKeyToken=542f9b9a799e40ed",
            "cyrotix.server.cad.api, Culture=neutral, PublicKeyToken=542f9b9a799e40ed"
        };

    }
}
