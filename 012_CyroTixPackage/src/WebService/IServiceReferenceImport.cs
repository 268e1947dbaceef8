/*
 * Declares building, refreshing and uploading WSDL for service references; IWebReferenceImport
 * declares the same three operations with the same parameters.
 */
using System.Reflection;
using CyroTix.Package.Package;

namespace CyroTix.Package.WebService
{
	public interface IServiceReferenceImport
	{
		Assembly CreateServiceReferenceAssembly(string installid, int packageId, string nsPostfix, string wsdlPath);
		void UpdateWsdlFile(string installId, int packageId, string wsdlFilesPath, WebServiceConfig webServiceConfig);
		WebServiceConfig UploadWsdl(string installId, int packageId, byte[] wsdl);
	}
}
