using CyroTix.DefLib.Core;

namespace CyroTix.DefLib.Common.Enum
{
    /// <summary>
    /// Values are explicit, so members can be reordered without changing the stored numbers.
    /// </summary>
    public enum UTransFieldOrigin
    {
        [LocalizedDescription("3171#Keiner")]
        None = 0,

        /// <summary>
        /// The field of the table itself, neither parent nor child side; the same value as None.
        /// </summary>
        Current = None,

        [LocalizedDescription("2975#Eltern-Objekt/Kat.")]
        Parent = 1,

        [LocalizedDescription("2977#Kind-Bewegung")]
        Child = 2,

        [LocalizedDescription("3172#Unterbewegung-Verknüpfung")]
        Link = 3,

        /// <summary>
        /// Field shared by parent and child, such as the Guid and the X parent fields.
        /// </summary>
        Global = 4
    }
}
