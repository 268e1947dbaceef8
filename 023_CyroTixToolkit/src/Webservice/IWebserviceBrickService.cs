using System;

namespace CyroTix.Toolkit.Webservice
{
	/// <summary>
	/// Contract for building webservice bricks from package settings and capturing SOAP traffic.
	/// Call PrepareWebServiceCall before a call so the request and response are kept, read them
	/// with the GetLastSoap methods, then CleanUpWebServiceCall, since captured XML can otherwise
	/// carry over from an earlier call.
	/// </summary>
	public interface IWebserviceBrickService
	{
		/// <summary>brick to create the webservice bricks</summary>
		/// <param name="wsConfigs"><seealso cref="System.Data.DataTable"/></param>
		/// <param name="import">should be false during import of the packages, otherwise the path will be wrong</param>
		object CreatePackageBricks(string installId, int packageId, string packagePath, object wsConfigs, bool import = false);

		/// <summary>
		/// When this request is made from webservicebrick then the SOAP request and response are stored
		/// in order to get request and response 
		/// </summary>
		void PrepareWebServiceCall(bool logActive);

		/// <summary>
		/// Provide the method to call if you want to intercept the XML request/response
		/// </summary>
		void RegisterMessageInterceptor(Func<string, string> interceptor);

		/// <summary>
		/// Get the last SOAP request. This method will return the request of the last method just executed
		/// </summary>
		string GetLastSoapRequestText();

		/// <summary>
		/// Get the last SOAP response. This method will return the response of the last method just executed
		/// </summary>
		string GetLastSoapResponseText();

		/// <summary>
		/// Clean up the XML from the call. WebService bricks always just process one XML, however the XML 
		/// can be accumulated also from previous test. 
		/// </summary>
		void CleanUpWebServiceCall();
	}
}
