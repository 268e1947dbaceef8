/*
 * Lets scripted rules add entries to the menu of the mobile page stored in the rule context under
 * the current-page key. Both methods log and return false when no NavPage is found there.
 * Otherwise they copy the page's current items into a new list, append one item, and assign that
 * list back, so the page receives a replaced collection.
 */
using System.Collections.Generic;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Process.Lib.Api;
using CyroTix.Process.Lib.Util;
using CyroTix.Shared.Controls.DrawingContext;
using CyroTix.Toolkit.Consts;
using ZalroNor.Context;

namespace CyroTix.Mobile.Scripting
{
	public class AppMenuApi : IAppMenuApiScripting
	{


		public static readonly IAppMenuApiScripting Instance = new AppMenuApi();

		public AppMenuApi()
		{

		}

		public bool AddMenuItem(IAppContext env, string label, string image, string actionrule, int index, string additionalLabel, params KeyValuePair<string, object>[] arguments)
		{
			var page = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;
			if (page == null)
			{
				DebugLog.Log(env, default(LogCategories), "AddMenuItem", "no mobile custom button list found. used in the wrong trigger/rule?");
				return false;
			}

			var menuItems = new List<MasterMenuItem>();
			menuItems.AddRange(page.MenuItems);
			// The image name becomes a URI through the shared image cache. The item always goes at
			// the end of the list, and index is only passed to the item.
			menuItems.Add(new RuleMenuItem(label, ImageCache.Instance().Uri(image), actionrule, index, additionalLabel, page, arguments));
			page.MenuItems = menuItems;

			return true;
		}

		public bool AddMenuSeparator(IAppContext env, int index)
		{
			var page = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;
			if (page == null)
			{
				DebugLog.Log(env, default(LogCategories), "AddMenuSeparator", "no mobile custom button list found. used in the wrong trigger/rule?");
				return false;
			}

			var menuItems = new List<MasterMenuItem>();
			menuItems.AddRange(page.MenuItems);
			menuItems.Add(new SeperatorMenuItem(index));
			page.MenuItems = menuItems;

			return true;
		}
	}
}
