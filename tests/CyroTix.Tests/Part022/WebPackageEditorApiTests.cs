using System;
using System.IO;
using System.Reflection;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.VfmApi.Lib.Web;
using CyroTix.Tests.Part008;
using CyroTix.Toolkit.Enums;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part022
{
	/// <summary>
	/// The server's web package editor on a data path that IAdminApi (through the proxy factory) names.
	/// </summary>
	[Collection(UnityCollection.Name)]
	public class WebPackageEditorApiTests
	{
		/// <summary>
		/// DispatchProxy.Create builds the instance itself, so the data path is handed over in a
		/// static field. Any call other than GetDataPath throws.
		/// </summary>
		public class Admin : DispatchProxy
		{
			public static string DataPath;
			protected override object Invoke(MethodInfo targetMethod, object[] args)
				=> targetMethod.Name == nameof(IAdminApi.GetDataPath) ? DataPath : throw new NotSupportedException(targetMethod.Name);
		}

		private sealed class Factory : IProxyFactory
		{
			public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
				=> interfaceType == typeof(IAdminApi) ? DispatchProxy.Create<IAdminApi, Admin>() : throw new NotSupportedException(interfaceType.Name);
		}

		private static readonly FieldInfo CachedFactory = typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static);

		private static void Run(Action<string> act)
		{
			// Each run gets its own temp folder, and Packages/3/asp there is the web folder of
			// package 3.
			var data = Path.Combine(Path.GetTempPath(), "p022_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(data, "Packages", "3", "asp"));
			Admin.DataPath = data;
			var container = new UnityContainer();
			container.RegisterInstance<IProxyFactory>(new Factory());
			UnityBase.Reinit(container);
			// The cached proxy factory is cleared before and after, so this fake factory serves
			// only this run.
			CachedFactory.SetValue(null, null);
			try
			{
				act(data);
			}
			finally
			{
				CachedFactory.SetValue(null, null);
				UnityBase.Reinit();
				// The folder is deleted recursively even when the test fails.
				Directory.Delete(data, true);
			}
		}

		[Fact]
		public void SavedFileIsReadBackFromThePackageWebFolder()
		{
			Run(data =>
			{
				var api = new WebPackageEditorApi();
				var file = Path.Combine(data, "Packages", "3", "asp", "pages", "a.css");
				api.CreateWebFolder(3, Path.GetDirectoryName(file));
				api.SaveWebFile(3, file, "body { }");

				Assert.Equal("body { }", api.GetWebFileContent(file));
				// Only the folder "pages" was created, so exactly one web folder is listed.
				Assert.Single(api.GetWebFolders(3, Path.Combine(data, "Packages", "3", "asp")));
			});
		}

		[Fact]
		public void PathsOutsideThePackageWebFolderAreRefused()
		{
			Run(data =>
			{
				var api = new WebPackageEditorApi();
				var otherPackage = Path.Combine(data, "Packages", "4", "asp", "a.css");
				// The ".." segments climb from asp up to Packages, so the check must look at the
				// resolved path, not the text prefix.
				var escape = Path.Combine(data, "Packages", "3", "asp", "..", "..", "secret.txt");

				Assert.Throws<UnauthorizedAccessException>(() => api.SaveWebFile(3, otherPackage, "x"));
				Assert.Throws<UnauthorizedAccessException>(() => api.SaveWebFile(3, escape, "x"));
				// The Packages folder itself lies outside package 3's web folder as well.
				Assert.Throws<UnauthorizedAccessException>(() => api.DeleteWebFolder(3, Path.Combine(data, "Packages")));
				// The file really exists, so the refusal cannot come from a missing file.
				File.WriteAllText(Path.Combine(data, "Packages", "secret.txt"), "s");
				Assert.Throws<UnauthorizedAccessException>(() => api.GetWebFileContent(Path.Combine(data, "Packages", "secret.txt")));
			});
		}

		[Fact]
		public void RenameAndCopyKeepAnExistingTarget()
		{
			Run(data =>
			{
				var api = new WebPackageEditorApi();
				var asp = Path.Combine(data, "Packages", "3", "asp");
				api.SaveWebFile(3, Path.Combine(asp, "a.js"), "a");
				api.SaveWebFile(3, Path.Combine(asp, "b.js"), "b");

				// b.js already exists, so the rename keeps it unchanged, and a.js is still there
				// for the copy below.
				api.RenameWebFile(3, Path.Combine(asp, "a.js"), Path.Combine(asp, "b.js"));
				api.CopyWebFile(3, Path.Combine(asp, "a.js"), Path.Combine(asp, "a.user_js"));

				Assert.Equal("b", api.GetWebFileContent(Path.Combine(asp, "b.js")));
				Assert.Equal("a", api.GetWebFileContent(Path.Combine(asp, "a.user_js")));
				// a.js and b.js are system files, so the folder still reports some.
				Assert.True(api.CheckForSystemFiles(3, asp));
			});
		}

		[Fact]
		public void AUserCopyIsReadAsTheUserCopy()
		{
			Run(data =>
			{
				var api = new WebPackageEditorApi();
				var asp = Path.Combine(data, "Packages", "3", "asp");
				api.SaveWebFile(3, Path.Combine(asp, "a.js"), "a");
				api.SaveWebFile(3, Path.Combine(asp, "a.user_js"), "b");
				api.SaveWebFile(3, Path.Combine(asp, "logo.PNG"), "");

				var file = api.GetWebFile(3, Path.Combine(asp, "a.user_js"));
				Assert.True(file.IsUserFile);
				Assert.Equal(Path.Combine(asp, "a.user_js"), file.FilePath);
				// The upper-case extension still maps to FileExtensions.Png.
				Assert.Equal(FileExtensions.Png, api.GetWebFile(3, Path.Combine(asp, "logo.PNG")).FileExtension);
			});
		}
	}
}
