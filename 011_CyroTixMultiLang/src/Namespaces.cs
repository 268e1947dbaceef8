// MultiLang namespaces that files of this library import, although none of the types they use from
// them is left in this source. Declared here so those using directives resolve.
namespace CyroTix.MultiLang.LangCachePrivate { }
