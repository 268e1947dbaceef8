/*
 * Implements the web service API by passing each method's name and its arguments in order to the
 * injected proxy's FakeInvoke. Only CallWebServiceMethod returns the proxy's result; the other
 * three methods discard it.
 */
namespace ZalroNor.Webservices
{
	using CyroTix.Server.Network.Lib.Callable;
	using ZalroNor.APIDefinition.Impl.WebServices;
	using System;

	public class WebServiceApiMockUp : IWebServiceApi
	{
		private IProxy _proxy;

		public WebServiceApiMockUp(IProxy proxy)
		{
			_proxy = proxy;
		}

		public void SetWebServiceBrickOptions(string url, WebServiceBrickOptions options)
		{
			_proxy.FakeInvoke("SetWebServiceBrickOptions", url, options);
		}

		public object CallWebServiceMethod(string url, string internName, object[] args)
		{
			return _proxy.FakeInvoke("CallWebServiceMethod", url, internName, args);
		}

		public void CloseWebServiceClients(string url)
		{
			_proxy.FakeInvoke("CloseWebServiceClients", url);
		}

		public void ConfigureDefaultProxy(Uri proxyUri, bool byPassOnLocal, string[] bypassList,
			WebServiceUserAuthenticationOptions userAuthOptions)
		{
			_proxy.FakeInvoke("ConfigureDefaultProxy", proxyUri, byPassOnLocal, bypassList, userAuthOptions);
		}
	}
}
