using CyroTix.MultiLang;

namespace CyroTix.Package.Helper
{
    /// <summary>
    /// deklaration zum auflösen des txt im package
    /// </summary>
    /// <param name="packageId">packageid</param>
    /// <param name="text">text</param>
    /// <param name="lang">lang</param>
    /// <returns>translate text</returns>
    public delegate string ResolveTextLangDelegate(int packageId, string text, LHLangs lang);

    /// <summary>
    /// deklaration zum auflösen der id im package 
    /// </summary>
    /// <param name="packageId">packageid</param>
    /// <param name="langId">id</param>
    /// <param name="lang">lang</param>
    /// <returns>translate text</returns>
    public delegate string ResolveLangDelegate(int packageId, int langId, LHLangs lang);
}
