/*
 * Declares scripting functions registered under the PackageConfigApi module. Each method takes an
 * IAppContext first. Four of them take a PackageInfo and return an int, two strings and a list of
 * ints, named for the package id, short name, description and tables. The fifth lists available
 * packages. Every BrickDefinition places its function in the Modules.Packages category, sets the
 * client execution side and combines the Mobile, Server, Gui and Always scopes into one flag
 * value.
 */
using System.Collections.Generic;
using ZalroNor.Attr;
using ZalroNor.Context;
using ZalroNor.Util;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Package.Package;

namespace CyroTix.Package.Api
{
    [APIModule("PackageConfigApi", "PackageConfig API")]
    public interface IPackageConfigApiScripting
    {
        [ApiFunction(DisplayName = "GetPackageInfoId",
            Description = "Returns the package id")]
        [BrickDefinition(Categories = new[] { "Modules.Packages" }, Side = WebExecutionSide.Client, Scope = (BrickScope.Mobile | BrickScope.Server | BrickScope.Gui | BrickScope.Always))]
        int GetPackageInfoId(IAppContext env, PackageInfo info);

        [ApiFunction(DisplayName = "GetPackageInfoShortName",
            Description = "Gets an existing package Package.Config from server")]
        [BrickDefinition(Categories = new[] { "Modules.Packages" }, Side = WebExecutionSide.Client, Scope = (BrickScope.Mobile | BrickScope.Server | BrickScope.Gui | BrickScope.Always))]
        string GetPackageInfoShortName(IAppContext env, PackageInfo info);

        [ApiFunction(DisplayName = "GetPackageInfoDescription",
            Description = "Gets an existing package Package.Config from server")]
        [BrickDefinition(Categories = new[] { "Modules.Packages" }, Side = WebExecutionSide.Client, Scope = (BrickScope.Mobile | BrickScope.Server | BrickScope.Gui | BrickScope.Always))]
        string GetPackageInfoDescription(IAppContext env, PackageInfo info);

        /// <summary>
        /// Both list functions return IList&lt;int&gt; values rather than PackageInfo objects.
        /// </summary>
        [ApiFunction(DisplayName = "GetPackageInfoTables",
            Description = "Returns the tables of the package")]
        [BrickDefinition(Categories = new[] { "Modules.Packages" }, Side = WebExecutionSide.Client, Scope = (BrickScope.Mobile | BrickScope.Server | BrickScope.Gui | BrickScope.Always))]
        IList<int> GetPackageInfoTables(IAppContext env, PackageInfo info);

        [ApiFunction(DisplayName = "GetAllAvailablePackages",
            Description = "Gets a list of available packages")]
        [BrickDefinition(Categories = new[] { "Modules.Packages" }, Side = WebExecutionSide.Client, Scope = (BrickScope.Mobile | BrickScope.Server | BrickScope.Gui | BrickScope.Always))]
        IList<int> GetAllAvailablePackages(IAppContext env);
    }
}
