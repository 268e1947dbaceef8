/*
 * Declares returning a built web service assembly as bytes, chosen by import type.
 */
namespace CyroTix.Package.WebService {
public interface IWebserviceImport
{
	byte[] GetAssemblyBytes(string installId, int packageId, WebServiceImportType importType, string wsdlName, string nsPrefix);
}
}
