namespace CyroTix.Selection.Common.Components.Impl
{
	/// <summary>Which client a filterset applies to: none, one client (ClientId) or a client group (ClientGroupId).</summary>
	public enum ClientSelectorOptions
	{
		None = 0,
		Client = 1,
		ClientGroup = 2
	}
}
