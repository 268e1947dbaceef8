/*
 * Tags for WaveFormatter entries; values after NotSet count up implicitly, so EndMarker is 15 and
 * Hole is 16.
 */
namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter
{
    public enum FormatterType
    {
        NotSet = 0,
        ObjectDescription,
        ObjectValues,
        ObjectFirst,
        ObjectSerializable,
        ObjectReference,
        ObjectBoxed,
        Primitive,
        Null,
        UnknownType,
        Array,
        ArrayFirst,
        SimpleArrayFirst,
        Struct,
        StructDescription,
        EndMarker,
        Hole,
        /// <summary>
        /// Kept at 0x80, clear of the low values; inserting a member above Hole renumbers every
        /// later implicit value.
        /// </summary>
        ObjectInitializer = 0x80
    }
}
