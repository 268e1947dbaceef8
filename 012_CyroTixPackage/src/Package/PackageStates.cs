/*
 * Package release stages numbered 1 to 4, each with a translatable label. Value 0, the enum's
 * default, has no name.
 */
using CyroTix.Framework.Serialization;
using CyroTix.Toolkit.Extension;
using CyroTix.MultiLang;

namespace CyroTix.Package.Package
{
    #region Enums

    [LanronoSerializable]
    public enum PackageStates
    {
        /// <summary>
        /// Freigegeben
        /// </summary>
        [Lang("4432#Freigegeben")]
        Released = 1,
        /// <summary>
        /// Qualitätssicherung
        /// </summary>
        [Lang("4433#Qualitätssicherung")]
        Untested = 2,
        /// <summary>
        /// Beta-Entwicklungsstadium
        /// </summary>
        [Lang("4434#Beta-Entwicklungsstadium")]
        Beta = 3,
        /// <summary>
        /// Alpha-Entwicklungsstadium
        /// </summary>
        [Lang("4435#Alpha-Entwicklungsstadium")]
        Alpha = 4,
        /// <summary>
        /// Max shares the value 4 with Alpha, so ToString on that value may return either name.
        /// </summary>
        Max = Alpha
    }
    #endregion
}
