/*
 * Raised by TopologicalSorter when the dependencies form a cycle; the message is passed to the
 * base exception.
 */
using System;

namespace CyroTix.DBLayer.Traditional.Utils.TopologicalSorting
{
    [Serializable]
    public class NotSortableException : Exception
    {
        public NotSortableException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { }

        public NotSortableException(string s) : base(s) { }
    }
}
