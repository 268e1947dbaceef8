/*
 * Implements the data-management client API by passing each method's name and all its arguments,
 * defaults included, in declared order to the injected proxy's FakeInvoke. Only ShowInputBoxWait
 * uses the proxy's result: it is cast to string, so null passes through but any other non-string
 * value throws InvalidCastException.
 */
using CyroTix.Server.Network.Lib.Callable;
using System;

namespace ZalroNor.ServerAPI
{
	public sealed class DatamanagementClientApiMockUp : IDatamanagementClientApi
	{
		private IProxy _proxy;
		public DatamanagementClientApiMockUp(IProxy proxy)
		{
			_proxy = proxy;
		}
		public void LogOffDmUser(Guid ownToken, string userId = null, bool ignoreOwnToken = false)
		{
			_proxy.FakeInvoke("LogOffDmUser", ownToken, userId, ignoreOwnToken);
		}
		public void SetProgress(int messageNo, int progress, int maxValue = 100, bool subProgress = false)
		{
			_proxy.FakeInvoke("SetProgress", messageNo, progress, maxValue, subProgress);
		}
		public string ShowInputBoxWait(string title, string text, string defaultReturn)
		{
			return (string)_proxy.FakeInvoke("ShowInputBoxWait", title, text, defaultReturn);
		}
		public void ShowMessageBoxWait(string title, string text, int defaultButton, object[] buttons)
		{
			_proxy.FakeInvoke("ShowMessageBoxWait", title, text, defaultButton, buttons);
		}
		public void ShowProblemsDialog(object problems)
		{
			_proxy.FakeInvoke("ShowProblemsDialog", problems);
		}
		public void UpdateStatusFromServer(int messageNo, string packageException, bool subStatus = false, bool isError = false)
		{
			_proxy.FakeInvoke("UpdateStatusFromServer", messageNo, packageException, subStatus, isError);
		}
	}

}
