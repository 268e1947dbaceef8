// ZalroNor namespaces that files of other parts import without using a type from them; declared
// here so those using directives resolve. ZalroNor.Enum and ZalroNor.Environment are NOT declared:
// inside ZalroNor.* they would hide System.Enum / System.Environment (files importing them drop the using).
namespace ZalroNor.Parameter.Values { }
namespace ZalroNor.V72.General { }
namespace ZalroNor.V72.Design.Sys { }
namespace ZalroNor.V72.Attributes { }
namespace ZalroNor.Constants { }
namespace ZalroNor.PrimitiveArgInfo { }
namespace ZalroNor.Base { }
namespace ZalroNor.PublicRuleObjects.Attribute { }
namespace ZalroNor.TableField { }
namespace ZalroNor.Converter { }
namespace ZalroNor.APIDefinition.Base { }
namespace ZalroNor.Model.Impl { }
namespace ZalroNor.Facet { }
namespace ZalroNor.Reflection { }
namespace ZalroNor.Util.ConfigFileProvider { }
