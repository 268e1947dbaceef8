// Namespaces of DefLib.Access that other parts import but whose types are not part of this source
// set. Declaring them keeps those using-directives valid; a type that is really needed from one of
// them still shows up as missing by its own name.
// Attribute, Common.* and DefLib are left out on purpose: inside CyroTix.DefLib.Access.* they would
// hide System.Attribute, CyroTix.DefLib.Common and CyroTix.DefLib.
namespace CyroTix.DefLib.Access.BusinessServices { }
namespace CyroTix.DefLib.Access.Context { }
namespace CyroTix.DefLib.Access.DB { }
namespace CyroTix.DefLib.Access.Db.Collections { }
namespace CyroTix.DefLib.Access.Db.Reader { }
namespace CyroTix.DefLib.Access.DbModel { }
namespace CyroTix.DefLib.Access.Defs { }
namespace CyroTix.DefLib.Access.Dtd { }
namespace CyroTix.DefLib.Access.Logic { }
namespace CyroTix.DefLib.Access.Operable { }
namespace CyroTix.DefLib.Access.Restriction { }
namespace CyroTix.DefLib.Access.Section.Impl.SectionElement { }
namespace CyroTix.DefLib.Access.Struct.Db { }
namespace CyroTix.DefLib.Access.Table { }
namespace CyroTix.DefLib.Access.Util { }
namespace CyroTix.DefLib.Access.View.Htm { }
