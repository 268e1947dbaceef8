namespace CyroTix.Selection.Common.Server.Data
{
    using System;

    using CyroTix.Framework.Serialization;

    using DefLib.Access.FieldIdentifier;

    /// <summary>
    /// Defines a combination of a fieldidentifier and a bool, which stands if this field should be used for sorting the selectionresult
    /// This is used for selectionresults
    /// </summary>
    [Serializable]
    [LanronoSerializable]
    public class SortFlag
    {
        /// <summary>
        /// These are public fields, so the serializer writes them directly. Field can be null on a
        /// default instance.
        /// </summary>
        public UniqueLhFieldIdentifier Field;
        public bool Sort;
    }
}
