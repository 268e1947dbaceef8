using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CyroTix.Framework.Unity;
using CyroTix.Package.Server;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Tests.Part008;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part012
{
	/// <summary>
	/// The server's PackageApi over the packages of an installation "T" (Packages/&lt;id&gt;/package.conf of its data
	/// path); inside the server the package classes reach it and the AdminApi through the proxy factory.
	/// </summary>
	[Collection(UnityCollection.Name)]
	public sealed class PackageApiTests : IDisposable
	{
		/// <summary>
		/// CallableFactory keeps its proxy factory in a private static field. Tests clear it
		/// through reflection so that a factory left over from another test's container is not
		/// used.
		/// </summary>
		private static readonly FieldInfo ProxyFactoryField = typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static);
		/// <summary>
		/// Each test instance gets its own folder under the temp path. Dispose deletes it.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "test012package-" + Guid.NewGuid().ToString("N"));
		private readonly PackageApi _api = new PackageApi();

		private sealed class ProxyFactory : IProxyFactory
		{
			private readonly AdminApi _admin;
			private readonly PackageApi _packages;
			public ProxyFactory(AdminApi admin, PackageApi packages) => (_admin, _packages) = (admin, packages);
			public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking) =>
				interfaceType == typeof(IAdminApi) ? _admin : interfaceType == typeof(IPackageApi) ? (object)_packages : throw new InvalidOperationException(interfaceType.Name);
		}

		public PackageApiTests()
		{
			Directory.CreateDirectory(_folder);
			// The file declares a single active installation "T" with the relative data path
			// "data". Package() writes under _folder/data, so the path must resolve against the
			// folder that holds installs.xml.
			File.WriteAllText(Path.Combine(_folder, "installs.xml"),
				"<CyroTixServer><InstallIds><InstallIdConfiguration><IsActive>true</IsActive><InstallId>T</InstallId><DataPath>data</DataPath>" +
				"<DbType>MsSql</DbType></InstallIdConfiguration></InstallIds></CyroTixServer>");
			var container = new UnityContainer();
			container.RegisterInstance<IProxyFactory>(new ProxyFactory(AdminApi.Load(Path.Combine(_folder, "installs.xml")), _api));
			UnityBase.Reinit(container);
			// The field is cleared after Reinit so that the next lookup goes to the container
			// registered above.
			ProxyFactoryField.SetValue(null, null);
		}

		public void Dispose()
		{
			ProxyFactoryField.SetValue(null, null);
			UnityBase.Reinit();
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// Creates Packages/&lt;id&gt;/package.conf under the data path and returns the package
		/// folder. Without a conf, the file has the given id, the name "P&lt;id&gt;" and the given
		/// default folder.
		/// </summary>
		private string Package(int id, string folder, string conf = null)
		{
			var path = Directory.CreateDirectory(Path.Combine(_folder, "data", "Packages", id.ToString())).FullName;
			File.WriteAllText(Path.Combine(path, "package.conf"), conf ?? $"<Config Id=\"{id}\"><Name><De>P{id}</De></Name><DefaultFolder><De>{folder}</De></DefaultFolder></Config>");
			return path;
		}

		[Fact]
		public void Structure_HoldsThePackagesOfTheDataPath_InTheirDefaultFolders()
		{
			Package(12, "Sales");
			Package(3, "Base");
			// Package 1024 and folder 7, which has no package.conf, are both expected to be left
			// out of the active packages.
			Package(1024, "Base");
			Directory.CreateDirectory(Path.Combine(_folder, "data", "Packages", "7"));

			Assert.Equal(new[] { 3, 12 }, _api.GetActivePackages("T"));
			var all = _api.GetPackageStructure("T").AllPackages("T");
			Assert.Equal(new[] { (3, "Base"), (12, "Sales") }, all.Select(p => (p.Id, p.FolderName)).OrderBy(p => p.Id));
			Assert.Equal("P12", (string)all.Single(p => p.Id == 12).Package.Name);
		}

		[Fact]
		public void Versions_AnUpdateIsAHigherVersion_AndTheCriticalOneIsTheHighestMarkedInTheChangeLog()
		{
			// Only a strictly higher version counts as an update. An equal version does not, and
			// any version beats null.
			Assert.True(_api.ComparePackageVersion("7.3.1.0", "7.3.0.5"));
			Assert.False(_api.ComparePackageVersion("7.3.0.5", "7.3.0.5"));
			Assert.True(_api.ComparePackageVersion("7.3.0.0", null));

			var path = Package(3, "Base");
			File.WriteAllLines(Path.Combine(path, PackageApi.ChangeLogFile), new[] { "7.1.0.0|true|neu", "7.4.0.0|false|klein", "7.2.0.0|true|Fix | Umbau" });

			Assert.Equal("7.2.0.0", _api.GetHighestCriticalVersion("T", path, 3).ToString());
		}
	}
}
