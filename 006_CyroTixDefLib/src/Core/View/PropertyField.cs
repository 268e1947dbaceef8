using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Field of the property view.
    /// </summary>
    [LanronoSerializable]
    public class PropertyField : PackagedFieldAdapter
    {
        /// <summary>
        /// Parameterless constructor for the serializer. The class adds nothing to the adapter but
        /// its type.
        /// </summary>
        public PropertyField()
        {
        }

        public PropertyField(Field field) : base(field)
        {
        }
    }
}
