/*
 * Implements IPackageDataHelper by forwarding each import call to an injected IProxy through
 * FakeInvoke, with the method name as a string and the arguments in parameter order, then casting
 * the result to string.
 */
using System.Collections.Generic;
using CyroTix.Package.Server;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Package.Server
{
    public class PackageDataHelperMockUp : IPackageDataHelper
    {
        private readonly IProxy _proxy;

        public PackageDataHelperMockUp(IProxy proxy)
        {
            // The proxy is stored without a null check, so a null proxy fails only at the first
            // import call.
            _proxy = proxy;
        }

        public string ServerDumpImport(
            string packagePath, int packageId, bool isUpdate, List<string> addedDefDbs)
        {
            // The only method here that sends four arguments; addedDefDbs is forwarded as the same
            // list instance.
            return (string) _proxy.FakeInvoke("ServerDumpImport", packagePath, packageId, 
                                                                  isUpdate, addedDefDbs);
        }

        public string ServerDemoDumpImport(string packagePath, int packageId, bool isUpdate)
        {
            return (string) _proxy.FakeInvoke("ServerDemoDumpImport", 
                                               packagePath, packageId, isUpdate);
        }

        /// <summary>
        /// Shares its name string with the IPackageApi method of the same name, but sends
        /// packagePath and isUpdate instead.
        /// </summary>
        public string ServerImportComponentImport(string packagePath, bool isUpdate)
        {
            return (string) _proxy.FakeInvoke("ServerImportComponentImport", packagePath, isUpdate);
        }

        public string ServerSelectionImport(string packagePath, bool isUpdate)
        {
            return (string) _proxy.FakeInvoke("ServerSelectionImport", packagePath, isUpdate);
        }

        public string ServerDashboardImport(string packagePath, bool isUpdate)
        {
            return (string) _proxy.FakeInvoke("ServerDashboardImport", packagePath, isUpdate);
        }
    }
}
