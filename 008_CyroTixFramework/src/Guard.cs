/*
 * Argument checks, each of which throws ArgumentException with the caller's message when its
 * condition fails and returns quietly otherwise. Alongside them is an EventArgs type that carries
 * a single object to event handlers.
 */
using System;

namespace CyroTix.Framework
{
	public static class Guard
	{
		public static void IsType(string msg, Type targetType, object o)
		{
			if (o == null)
				throw new ArgumentException(msg);
			// The runtime type must equal targetType exactly, so an instance of a derived type is
			// rejected.
			if (o.GetType() != targetType)
				throw new ArgumentException(msg);
		}

        public static void IsType(string msg, Type targetType1, Type alternativeType, object o)
        {
            if (o == null)
                throw new ArgumentException(msg);
            var type = o.GetType();
            // A null object is rejected before its type is read, and the object passes when its
            // exact type is either of the two.
            if (type != targetType1 && type != alternativeType)
                throw new ArgumentException(msg);
        }

        public static void NotNullOrEmpty(string msg, string o)
        {
            if (string.IsNullOrEmpty(o))
                throw new ArgumentException(msg);
        }

        public static void NotNull(string msg, object o)
        {
            if (o == null)
                throw new ArgumentException(msg);
        }

        /// <summary>
        /// Throws when the two values are equal, so callers use it to demand that they differ.
        /// </summary>
        public static void NotEqual(string msg, int first, int second)
        {
            if (first == second)
                throw new ArgumentException(msg);
        }

		public static void NotEqual(string msg, Guid first, Guid second)
		{
			if (first == second)
				throw new ArgumentException(msg);
		}

	    public static void NotEmpty(string errMsg, Guid g)
	    {
	        if (g == Guid.Empty)
                throw new ArgumentException(errMsg);
	    }
	}

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(object obj)
        {
            ObjEventArg = obj;
        }

        /// <summary>
        /// The public setter lets a handler replace the carried object after construction.
        /// </summary>
        public object ObjEventArg { get; set; }
    }
}
