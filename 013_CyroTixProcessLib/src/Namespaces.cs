// Namespaces of this part that other files import without using a type from them.
namespace CyroTix.Process.Lib.Interpreter.Miscellaneous { }
namespace CyroTix.Process.Lib.Web { }
namespace CyroTix.Process.Lib.Language.Serialization { }
namespace CyroTix.Process.UI.API { }
