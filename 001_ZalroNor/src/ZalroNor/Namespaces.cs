// ZalroNor namespaces that files of other parts import without using a type from them; declared
// here so those using directives resolve. ZalroNor.Enum is NOT declared: inside ZalroNor.* it would hide
// System.Enum (files importing it drop the using). ZalroNor.Environment hides System.Environment there, so
// ZalroNor code names System.Environment in full.
namespace ZalroNor.Parameter.Values { }
namespace ZalroNor.V72.General { }
namespace ZalroNor.V72.Design.Sys { }
namespace ZalroNor.V72.Attributes { }
namespace ZalroNor.Constants { }
namespace ZalroNor.PrimitiveArgInfo { }
namespace ZalroNor.Base { }
namespace ZalroNor.Environment.Impl { }
namespace ZalroNor.PublicRuleObjects.Attribute { }
namespace ZalroNor.TableField { }
namespace ZalroNor.Converter { }
namespace ZalroNor.APIDefinition.Base { }
namespace ZalroNor.Model.Impl { }
namespace ZalroNor.Facet { }
namespace ZalroNor.Reflection { }
namespace ZalroNor.Util.ConfigFileProvider { }
