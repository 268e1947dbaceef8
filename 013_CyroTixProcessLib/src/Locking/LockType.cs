/*
 * Kinds of target a customizer lock can cover: rules, the designer or supervisor options.
 */
namespace CyroTix.Process.Lib.Locking
{
    public enum LockType
    {
        Rule,
        Designer,
        SupervisorOptions
    }
}
