using System;

namespace ZalroNor.APIDefinition.Impl.WebServices
{
	/// <summary>
	/// User credentials for a web service or its proxy (IWebServiceApi.ConfigureDefaultProxy).
	/// </summary>
	[Serializable]
	public class WebServiceUserAuthenticationOptions
	{
		public string UserName { get; set; }
		public string Password { get; set; }
		public string Domain { get; set; }
	}
}
