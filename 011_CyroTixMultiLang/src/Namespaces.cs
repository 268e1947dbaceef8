// MultiLang namespaces that files of this library and of other parts import, although none of the types
// they use from them is left in this source. Declared here so those using directives resolve.
namespace CyroTix.MultiLang.LangCachePrivate { }
namespace CyroTix.MultiLang.LanguageEntities { }
namespace CyroTix.Multilang.Lib { }
namespace CyroTix.Multilang.Lib.Session { }
