using System;
using System.Reflection;
using CyroTix.Selection.Common.Components;
using CyroTix.Selection.Common.Server;
using CyroTix.Server.CoreApi.Lib.Network;
using CyroTix.Server.Network.Lib.Callable;
using Xunit;

namespace CyroTix.Tests.Part016
{
	/// <summary>
	/// The selection api as the program joins it: the server call table names it, and its proxy forwards each call.
	/// </summary>
	public class SelectionApiJoinTests
	{
		static SelectionApiJoinTests()
		{
			// As the server start does: every "cyrotix.*" assembly name is the one assembly.
			AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
				new AssemblyName(e.Name).Name.StartsWith("cyrotix.", StringComparison.OrdinalIgnoreCase) ? typeof(ISelectionApi).Assembly : null;
		}

		private sealed class RecordingProxy : IProxy
		{
			public string Method;
			public object[] Args;
			public object Result;
			public object FakeInvoke(string methodName, params object[] args) { Method = methodName; Args = args; return Result; }
		}

		[Fact]
		public void CallTableResolvesTheSelectionApi_AndItsProxyForwardsTheCall()
		{
			var table = new ServerRemoteCallTable();
			uint code = table.GetCode(typeof(ISelectionApi).GetMethod("GetSelectionInfo"));
			Assert.Equal(typeof(ISelectionApi).GetMethod("GetSelectionInfo"), table.ResolveMethod(code));

			var info = new SelectionComponentTypeInfo(10, 20);
			var proxy = new RecordingProxy { Result = info };
			var api = (ISelectionApi)table.GetProxy(typeof(ISelectionApi), proxy);
			var id = Guid.NewGuid();

			Assert.Same(info, api.GetSelectionInfo(id));
			Assert.Equal("GetSelectionInfo", proxy.Method);
			Assert.Equal(new object[] { id }, proxy.Args);
		}
	}
}
