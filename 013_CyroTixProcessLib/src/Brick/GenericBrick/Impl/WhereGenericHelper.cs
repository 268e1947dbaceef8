/*
 * Declares an empty public class; its parameterless constructor has no body statements.
 */
using CyroTix.Process.Lib.Brick.GenericBrick;
using CyroTix.Toolkit.Util;
using ZalroNor.APIDefinition.Impl;

namespace CyroTix.Process.Lib.Brick.GenericBrick.Impl
{
	public class WhereGenericHelper
	{
		public WhereGenericHelper()
		{
		    
		}
	}
}
