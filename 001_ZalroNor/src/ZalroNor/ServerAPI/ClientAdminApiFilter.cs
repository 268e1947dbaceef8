/*
 * Decides whether an incoming app communication call may reach this client. It resolves the target
 * method through the client remote call table. DeactivateInstallId passes only when its first
 * argument's text equals this client's install id, and AutoLogOff only when it equals the security
 * token's Token. Every other method passes.
 */
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.RemoteTable;

namespace ZalroNor.ServerAPI
{
	using System;

	[Serializable]
	public class ClientAdminApiFilter : IAppCommunicationFilter
	{
		private readonly string _installId;
		private readonly SecurityToken _securityToken;
		private readonly IClientRemoteCallTable _remoteTable;

		public ClientAdminApiFilter(string installId, SecurityToken securityToken)
		{
			_installId = installId;
			_securityToken = securityToken;
			_remoteTable = UnityBase.Resolve<IClientRemoteCallTable>();
		}

		public bool Filter(AppCommunicationCallMessage msg, IAppCommunicationEndPoint endPoint)
		{
			var method = _remoteTable.ResolveMethod(msg.TargetMethod);
			if (method.Name == "DeactivateInstallId") return _installId == msg.Args[0].ToString();
			return method.Name != "AutoLogOff" ||
				   _securityToken.Token == msg.Args[0].ToString();
		}
	}
}
