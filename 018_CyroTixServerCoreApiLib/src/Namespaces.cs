// Namespaces of the core api library that its files import but use no type from; declared so those usings resolve.
namespace CyroTix.Server.CoreApi.Model { }
