// Configuration namespaces that the other libraries import, although none of the types they use
// from them is built (or left in this source). Declared here so those using directives resolve.
// CyroTix.Server.Configuration.Model.Enum is left out on purpose: it would hide System.Enum.
namespace CyroTix.Server.Configuration.Domain.Common.DTO { }
namespace CyroTix.Server.Configuration.Lib.Access.DatabaseUtils.DbValueAdapters { }
namespace CyroTix.Server.Configuration.Lib.Access.DocInfo { }
namespace CyroTix.Server.Configuration.Lib.Access.HashCalculation { }
namespace CyroTix.Server.Configuration.Lib.Access.IniFileAccess { }
namespace CyroTix.Server.Configuration.Lib.Access.ListEntry { }
namespace CyroTix.Server.Configuration.Lib.Access.LocalFileAccess { }
namespace CyroTix.Server.Configuration.Lib.Api { }
namespace CyroTix.Server.Configuration.Lib.ApiService { }
namespace CyroTix.Server.Configuration.Lib.AppCommunication { }
namespace CyroTix.Server.Configuration.Lib.Application { }
namespace CyroTix.Server.Configuration.Lib.Entity.ConfigClasses { }
namespace CyroTix.Server.Configuration.Lib.Install { }
namespace CyroTix.Server.Configuration.Lib.SVO.Structures { }
namespace CyroTix.Server.Configuration.Lib.StartupConfiguration { }
namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.DynamicObjects { }
namespace CyroTix.Server.Configuration.Lib.Terms { }
namespace CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs { }
