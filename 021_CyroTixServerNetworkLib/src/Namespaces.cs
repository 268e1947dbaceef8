// Namespaces of the network library that other parts import but use no type from; declared so those usings resolve.
// (CyroTix.Server.Network.Lib.Exception is not declared: it would hide System.Exception inside CyroTix.Server.Network.Lib.*.)
namespace CyroTix.Server.Network.Lib.Api.Session.Invocation { }
namespace CyroTix.Server.Network.Lib.ApiBinding { }
namespace CyroTix.Server.Network.Lib.AppEnvironment { }
namespace CyroTix.Server.Network.Lib.Cancel { }
namespace CyroTix.Server.Network.Lib.Channel.TCP_IP { }
namespace CyroTix.Server.Network.Lib.Channel.Wcf.Service { }
namespace CyroTix.Server.Network.Lib.ClPod { }
namespace CyroTix.Server.Network.Lib.Clientlib { }
namespace CyroTix.Server.Network.Lib.Communication { }
namespace CyroTix.Server.Network.Lib.Email { }
namespace CyroTix.Server.Network.Lib.Exceptions { }
namespace CyroTix.Server.Network.Lib.Extensions { }
namespace CyroTix.Server.Network.Lib.Instancing { }
namespace CyroTix.Server.Network.Lib.Interface { }
namespace CyroTix.Server.Network.Lib.Io.Dispatcher { }
namespace CyroTix.Server.Network.Lib.Io.Server { }
namespace CyroTix.Server.Network.Lib.Logger { }
namespace CyroTix.Server.Network.Lib.RealtimeMessaging { }
namespace CyroTix.Server.Network.Lib.Security.Impl { }
namespace CyroTix.Server.Network.Lib.Serializables.Messaging.Enum { }
namespace CyroTix.Server.Network.Lib.Serializer { }
namespace CyroTix.Server.Network.Lib.Server.Retro { }
namespace CyroTix.Server.Network.Lib.Server.Socket.Async { }
namespace CyroTix.Server.Network.Lib.Server.Ssl { }
namespace CyroTix.Server.Network.Lib.Serverlib { }
namespace CyroTix.Server.Network.Lib.Session { }
