/*
 * Pairs a brick's internal name with its full IBrickDefinition, which itself extends this
 * interface.
 */
namespace CyroTix.Process.Lib.Brick
{
    public interface ILightWeightBrickDefintion
    {
        string InternName { get; }

        IBrickDefinition Definition { get; }
    }
}
