/*
 * Declares building an assembly from a WSDL path, uploading WSDL bytes to get a WebServiceConfig,
 * and refreshing a WSDL file.
 */
using System.Reflection;
using CyroTix.Package.Package;

namespace CyroTix.Package.WebService {
public interface IWebReferenceImport
{
	Assembly CreateWebReferenceAssembly(string installid, int packageId, string nsPostfix, string wsdlPath);

	WebServiceConfig UploadWsdl(string installId, int packageId, byte[] wsdl);
	void UpdateWsdlFile(string installId, int packageId, string wsdlFilesPath, WebServiceConfig webServiceConfig);
}
}
