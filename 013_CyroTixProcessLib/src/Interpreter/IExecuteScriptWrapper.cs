/*
 * Takes a target id through Init and exposes a MethodInfo to invoke.
 */
using System.Reflection;

namespace CyroTix.Process.Lib.Interpreter
{
	public interface IExecuteScriptWrapper
	{
		void Init(string targetId);

		MethodInfo InvokeWrapper { get; }
	}
}
