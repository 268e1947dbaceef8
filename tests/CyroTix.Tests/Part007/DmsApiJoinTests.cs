using System;
using System.Reflection;
using CyroTix.Dms.Lib.Api;
using CyroTix.Server.CoreApi.Lib.Network;
using CyroTix.Server.Network.Lib.Callable;
using Xunit;

namespace CyroTix.Tests.Part007
{
	/// <summary>
	/// The DMS api as the program joins it: the server call table names it, and its proxy forwards each call.
	/// </summary>
	public class DmsApiJoinTests
	{
		static DmsApiJoinTests()
		{
			// As the server start does: every "cyrotix.*" assembly name is the one assembly.
			AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
				new AssemblyName(e.Name).Name.StartsWith("cyrotix.", StringComparison.OrdinalIgnoreCase) ? typeof(IDmsVersionControlApi).Assembly : null;
		}

		private sealed class RecordingProxy : IProxy
		{
			public string Method;
			public object[] Args;
			public object Result;
			public object FakeInvoke(string methodName, params object[] args) { Method = methodName; Args = args; return Result; }
		}

		[Fact]
		public void CallTableResolvesTheDmsApi_AndItsProxyForwardsTheChunkRequest()
		{
			var table = new ServerRemoteCallTable();
			var method = typeof(IDmsVersionControlApi).GetMethod("GetRequestedFileChunk");
			Assert.Equal(method, table.ResolveMethod(table.GetCode(method)));

			var chunk = new byte[] { 1, 2 };
			var proxy = new RecordingProxy { Result = chunk };
			var api = (IDmsVersionControlApi)table.GetProxy(typeof(IDmsVersionControlApi), proxy);
			var request = new DmsFileChunkDownloadInfo { Guid = Guid.NewGuid(), ChunkStart = 4, MaxChunkSize = 2 };

			Assert.Same(chunk, api.GetRequestedFileChunk(request));
			Assert.Equal("GetRequestedFileChunk", proxy.Method);
			Assert.Same(request, Assert.Single(proxy.Args));
		}
	}
}
