/*
 * Three payload kinds with fixed values 0, 1 and 2; Default is the zero value.
 */
namespace CyroTix.Framework.Session
{
    public enum PayloadTypes
    {
        Default = 0,
        Session = 1,
        Local = 2
    }
}
