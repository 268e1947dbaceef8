/*
 * Clears cached brick definitions for one function type, with Eval as the default.
 */
using CyroTix.Toolkit.Enums;

namespace CyroTix.Process.Lib.Brick
{
	public interface IBrickDefinitionFactoryApi
	{
		void EmptyCache(BrickFunctionTypes type = BrickFunctionTypes.Eval);
	}
}
