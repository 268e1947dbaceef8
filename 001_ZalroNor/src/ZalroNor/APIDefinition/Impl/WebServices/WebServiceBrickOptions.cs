using System;

namespace ZalroNor.APIDefinition.Impl.WebServices
{
	/// <summary>
	/// Binding settings of a web service brick, kept per url by IWebServiceApi.SetWebServiceBrickOptions.
	/// The values are the enums of ApiFunctionDefinitions.cs.
	/// </summary>
	[Serializable]
	public class WebServiceBrickOptions
	{
		public LanronoWebserviceBasicHttpSecurityMode SecurityMode { get; set; }
		public LanronoWebserviceBasicHttpMessageCredentialType MessageCredentialType { get; set; }
		public LanronoWebserviceHttpClientCredentialType ClientCredentialType { get; set; }
		public LanronoWebserviceHttpProxyCredentialType ProxyCredentialType { get; set; }
		public LanronoWebserviceTokenImpersonationLevel ImpersonationLevel { get; set; }
		public WebServiceUserAuthenticationOptions UserAuthentication { get; set; }
	}
}
