/*
 * Navigation page whose content is an InfoView built through BuildPage and linked to the previous
 * page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.UI.Controls;
using CyroTix.MultiLang;

namespace CyroTix.Mobile.UI.Pages.Info
{
	public class InfoPage : NavPage
	{
		public InfoPage(NavPage previousPage)
		{
			BuildPage(previousPage, () => new InfoView(this));
		}

		public override string PageName => "Info";
	}
}
