// Namespaces of this part that other files import without using a type from them.
namespace CyroTix.Process.Lib.Interpreter.Miscellaneous { }
namespace CyroTix.Process.Lib.Web { }
namespace CyroTix.Process.Lib.Language.Serialization { }
namespace CyroTix.Process.UI.API { }
namespace CyroTix.Process.API { }
namespace CyroTix.Process.GUI.Brick { }
namespace CyroTix.Process.Lib.Backup { }
namespace CyroTix.Process.Lib.Databag { }
namespace CyroTix.Process.Lib.Handler.ProcessObject { }
namespace CyroTix.Process.Lib.Language.DOM.Interfaces { }
namespace CyroTix.Process.Lib.PreDefinedApi { }
namespace CyroTix.Process.Lib.Util.Logging { }
namespace CyroTix.Process.Pcl.Common { }
