/*
 * Declares an empty public class whose parameterless constructor does nothing.
 */
using CyroTix.Toolkit.Util;

namespace CyroTix.Process.Lib.Brick.GenericBrick.Impl
{
	public class TypedCollectionGetHelper
	{
		public TypedCollectionGetHelper()
		{
		    
		}
	}
}
