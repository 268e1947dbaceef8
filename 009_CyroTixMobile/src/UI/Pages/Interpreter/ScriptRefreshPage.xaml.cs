/*
 * Reloads the script cache when the page opens and reports the cache hash and script count before
 * and after. The reload runs on a background task, so its messages are posted to the main thread.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CyroTix.Process.Lib.Cache;
using CyroTix.Framework.Session;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Pages.Interpreter
{
	/// <summary>
	/// Script-Reload-UI
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScriptRefreshPage 
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		public ScriptRefreshPage()
		{
			InitializeComponent();

			ScriptReloadHistory.ItemsSource = new List<string>();
			Task.Run(() => ReloadScripts());
		}

		private bool ReloadScripts()
		{
			AddMessage($"hash: {ScriptCache.Instance.Hash} count: {ScriptCache.Instance.ScriptList.Length}");
			AddMessage("reloading...");
			ScriptCache.Preload(SecurityToken.FromThread().InstallId);
			AddMessage($"hash: {ScriptCache.Instance.Hash} count: {ScriptCache.Instance.ScriptList.Length}");
			return true;
		}

		/// <summary>
		/// Copies the history and reassigns ItemsSource, since a plain List gives the list view no
		/// change notice.
		/// </summary>
		private void AddMessage(string message)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				var history = new List<string>(ScriptReloadHistory.ItemsSource as List<string>)
				{
					message
				};

				ScriptReloadHistory.ItemsSource = history;
			});
		}
	}
}
