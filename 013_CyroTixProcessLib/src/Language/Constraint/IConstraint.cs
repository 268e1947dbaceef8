/*
 * Decides whether one function adapter may serve as another's argument at a given index.
 */
namespace CyroTix.Process.Lib.Language.Constraint
{
    public interface IConstraint
    {
        bool CanAccept(FunctionAdapter target, FunctionAdapter argument, int argumentIndex);
    }
}
