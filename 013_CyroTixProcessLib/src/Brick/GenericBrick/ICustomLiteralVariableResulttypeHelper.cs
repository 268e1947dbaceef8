/*
 * Computes the .NET Type that a custom literal function yields as its result.
 */
using System;
using CyroTix.Process.Lib.Language.Impl;

namespace CyroTix.Process.Lib.Brick.GenericBrick
{
	public interface ICustomLiteralVariableResulttypeHelper
	{
		Type GenerateResultType(FunctionCustomLiteral customliteral);
	}
}
