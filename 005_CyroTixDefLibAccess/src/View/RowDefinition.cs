/*
 * Copies the minimum, maximum and fixed height and the row/column type of a row definition into an
 * object whose values cannot change after construction.
 */
namespace CyroTix.DefLib.Access.View
{
    using Core.View;
    using Common.Enum;
    using Framework.Serialization;
    using RowDefinition_Base = Core.View.RowDefinition;

    [LanronoSerializable]
    public class RowDefinition
    {
        public RowDefinition(RowDefinition_Base rowDefinition)
        {
            MinHeight = rowDefinition.MinHeight;
            MaxHeight = rowDefinition.MaxHeight;
            RowColType = rowDefinition.RowColType;
            Height = rowDefinition.Height;
        }

        public int MinHeight { get; }

        public int MaxHeight { get; }

        public RowColType RowColType { get; }

        public int Height { get; }
    }
}
