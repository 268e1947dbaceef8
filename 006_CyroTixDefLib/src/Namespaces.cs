// Namespaces of DefLib.Core/Common that other parts import but whose types are not part of this
// source set. Declaring them keeps those using-directives valid; a type that is really needed from
// one of them still shows up as missing by its own name.
namespace CyroTix.DefLib.Core.View.Overview { }
namespace CyroTix.DefLib.Core.Exceptions { }
namespace CyroTix.DefLib.Core.Api { }
namespace CyroTix.DefLib.Core.Rights { }
namespace CyroTix.DefLib.Core.GeneratedCode.Formtypes { }
namespace CyroTix.DefLib.Core.Db.Ro { }
namespace CyroTix.DefLib.Core.Db.Status { }
namespace CyroTix.DefLib.Core.Internal { }
namespace CyroTix.DefLib.Core.StateManagement { }
namespace CyroTix.DefLib.Core.Structure { }
namespace CyroTix.DefLib.Core.Domain { }
namespace CyroTix.DefLib.Core.Definition { }
namespace CyroTix.DefLib.Common.Exceptions.Resources { }
namespace CyroTix.DefLib.Common.Interface { }
namespace CyroTix.DefLib.Common.Interfaces { }
namespace CyroTix.DefLib.Common.Consts { }
namespace CyroTix.DefLib.Common.Database { }
namespace CyroTix.DefLib.Common.DefinedDatabase { }
namespace CyroTix.DefLib.Common.Definitions { }
namespace CyroTix.DefLib.Common.Enum.EasyHelp { }
namespace CyroTix.DefLib.Common.NodeInterOp { }
namespace CyroTix.DefLib.Core.Db.Enum { }
namespace CyroTix.DefLib.Core.Def { }
