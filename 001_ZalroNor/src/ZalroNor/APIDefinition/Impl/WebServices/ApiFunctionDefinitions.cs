/* 
 * KEEP IN SYNC WITH：
 *     BrickTable.Lib/Meta/BrickTable/*
 */


namespace ZalroNor.APIDefinition.Impl.WebServices
{
	/// <summary>
	/// Every member in these enums has an explicit number, so a cast int maps to a fixed member.
	/// The default value of each type is its 0 member.
	/// </summary>
	public enum LanronoWebserviceBasicHttpSecurityMode
	{
		None = 0,
		Transport = 1,
		Message = 2,
		TransportWithMessageCredential = 3,
		TransportCredentialOnly = 4,
	}

	/// <summary>
	/// Here the 0 member, and so the default, is UserName, not None as in the other enums.
	/// </summary>
	public enum LanronoWebserviceBasicHttpMessageCredentialType
	{
		UserName = 0,
		Certificate = 1,
	}

	public enum LanronoWebserviceHttpClientCredentialType
	{
		None = 0,
		Basic = 1,
		Digest = 2,
		Ntlm = 3,
		Windows = 4,
		Certificate = 5,
		InheritedFromHost = 6,
	}

	public enum LanronoWebserviceHttpProxyCredentialType
	{
		None = 0,
		Basic = 1,
		Digest = 2,
		Ntlm = 3,
		Windows = 4,
	}

	public enum LanronoWebserviceTokenImpersonationLevel
	{
		None = 0,
		Anonymous = 1,
		Identification = 2,
		Impersonation = 3,
		Delegation = 4,
	}
}
