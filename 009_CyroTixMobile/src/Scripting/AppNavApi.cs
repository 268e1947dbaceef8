/*
 * Carries out navigation requests from scripted rules in the mobile app. Most methods read the
 * current NavPage from the rule context, build or load the model for a card, search, overview,
 * browser or info page, and hand the page to NavigationHelper either as a pushed child or as a new
 * root. Pushed pages are mostly created lazily inside a factory delegate with the current page as
 * parent, while most root pages are created up front with a null parent. Validation failures are
 * written to the debug log and reported as false, and methods that only navigate return true once
 * the page is handed over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.Auth;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model.Environment;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Browser;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Carousel;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.GlobalSearch;
using CyroTix.Mobile.UI.Pages.Info;
using CyroTix.Mobile.UI.Pages.Overview;
using CyroTix.Mobile.UI.Pages.Search;
using CyroTix.Mobile.UI.Pages.Selection;
using CyroTix.Process.Lib.Api;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using ZalroNor.Context;
using Unity;

namespace CyroTix.Mobile.Scripting
{
	public class AppNavApi : IAppNavApiScripting
	{
		#region Member
		/// <summary>
		/// One shared instance is exposed through the scripting interface. The class holds no
		/// state, so every call works only from the context passed in.
		/// </summary>
		public static readonly IAppNavApiScripting Instance = new AppNavApi();
		#endregion Member

		#region Constructor
		public AppNavApi() { }
		#endregion Constructor

		#region sourceYAML -> C#	public bool ShowTableSearch(int TableNo, RuleArgType.string InitSearchValue, RuleArgType.bool ShowAsRoot, Nullable<RuleArgType.Int> ParentTableNo, Nullable<RuleArgType.Guid> ParentKey)
		public bool ShowTableSearch(IAppContext env, int tableNo, string initSearchValue, bool showAsRoot, Nullable<int> parentTableNo, Nullable<Guid> parentKey)
		{
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			// The page is built inside the factory, so the table lookup below runs only when
			// NavigationHelper invokes it.
			NavigationHelper.ShowPage(currentPage,
				() =>
				{
					// The table number as text is the fallback title, used when the definition
					// world has no table with this number; for example, table 42 without a
					// definition shows "42".
					var tabelName = tableNo.ToString();
					if (DefDbWorld.CreateDefDbWorld().Tables.ContainsKey(tableNo))
					{
						tabelName = DefDbWorld.CreateDefDbWorld().Tables[tableNo].Name;
					}

					return new CardSearchPage(currentPage, tabelName, tableNo, initSearchValue, parentTableNo, parentKey);
				});

			return true;
		}
		#endregion

		#region sourceYAML -> C#	public bool ShowCard(int TableNo, int Fid, string Search, bool ShowAsRoot)
		public bool ShowCard(IAppContext env, int tableNo, int fId, string search, bool showAsRoot)
		{
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			NavigationHelper.ShowPage(currentPage,
			     () =>
			     {
				     // The loaded model is cast with as, so a load that yields nothing or another
				     // model type reaches the throw below instead of opening a card.
				     var cardModel = ObjCatModel.LoadWithFIdAndSearchValue(tableNo, fId, search) as ObjCatModel;
				     if (cardModel != null)
				     {
					     return new CardObjCatPage(currentPage, cardModel);
				     }
				     throw new NotImplementedException("NIN");
			     });

			return true;
		}
		#endregion

		#region sourceYAML -> C#	public bool ShowGlobalSearch(RuleArgType.string InitSearchValue, RuleArgType.bool ShowAsRoot)
		public bool ShowGlobalSearch(IAppContext env, string initSearchValue, bool showAsRoot)
		{
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			// With showAsRoot the page gets no parent and becomes the navigation root; otherwise
			// it is created lazily as a child of the current page. The overview, coordinator,
			// selection and info methods follow the same pattern.
			if (showAsRoot)
			{
				NavigationHelper.ShowRootPage(currentPage, new GlobalSearchPage(null));
			}
			else
			{
				NavigationHelper.ShowPage(currentPage,
				     () =>
				     {
					     return new GlobalSearchPage(currentPage);
				     });
			}

			return true;
		}
		#endregion

		#region sourceYAML -> C#	public bool ShowServiceCoordinator(RuleArgType.bool ShowAsRoot)
		public bool ShowServiceCoordinator(IAppContext env, bool showAsRoot)
		{
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			if (showAsRoot)
			{
				NavigationHelper.ShowRootPage(currentPage, new CyroTix.Mobile.UI.Pages.ServiceCoordinator.ServiceCoordinatorPage(null));
			}
			else
			{
				NavigationHelper.ShowPage(currentPage,
				                          () =>
				                          {
					                          return new CyroTix.Mobile.UI.Pages.ServiceCoordinator.ServiceCoordinatorPage(currentPage);
				                          });
			}

			return true;
		}
		#endregion

		#region sourceYAML -> C#	public bool ShowObjectCatalogOverview(RuleArgType.bool ShowAsRoot)
		public bool ShowObjectCatalogOverview(IAppContext env, bool showAsRoot)
		{
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			if (showAsRoot)
			{
				NavigationHelper.ShowRootPage(currentPage, new OverviewPage(null));
			}
			else
			{
				NavigationHelper.ShowPage(currentPage,
				     () =>
				     {
					     return new OverviewPage(currentPage);
				     });
			}

			return true;
		}

		public bool ShowCompactOverview(IAppContext env, bool showAsRoot)
		{
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			if (showAsRoot)
			{
				NavigationHelper.ShowRootPage(currentPage, new CompactOverviewPage(null));
			}
			else
			{
				NavigationHelper.ShowPage(currentPage,
				    () =>
				    {
					    return new CompactOverviewPage(currentPage);
				    });
			}

			return true;
		}
		#endregion


		#region sourceYAML -> C#	public bool ShowSelection(RuleArgType.Guid SelectionId, RuleArgType.bool ShowAsRoot)
		public bool ShowSelection(IAppContext env, Guid selectionId, bool showAsRoot)
		{
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			if (showAsRoot)
			{
				NavigationHelper.ShowRootPage(currentPage, new SelectionPage(null, selectionId));
			}
			else
			{
				NavigationHelper.ShowPage(currentPage,
				     () =>
				     {
					     return new SelectionPage(currentPage, selectionId);
				     });
			}

			return true;
		}
		#endregion

		#region sourceYAML -> C#	public bool ShowInfo(RuleArgType.bool ShowAsRoot)
		public bool ShowInfo(IAppContext env, bool showAsRoot)
		{
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			if (showAsRoot)
			{
				NavigationHelper.ShowRootPage(currentPage, new InfoPage(null));
			}
			else
			{
				NavigationHelper.ShowPage(currentPage,
				     () =>
				     {
					     return new InfoPage(currentPage);
				     });
			}

			return true;
		}
		#endregion

		#region sourceYAML -> C#	public bool NavigateToUrl(RuleArgType.string Url)
		public bool NavigateToUrl(IAppContext env, string url)
		{
			// Only a BrowserPage as current page can take a new URL; any other page, or none,
			// gives false without navigating.
			var page = env.Find(RuleArgNames.CurrentMobilePage) as BrowserPage;
			if (page != null)
			{
				page.View.Browser.Source = url;
				return true;
			}
			else
				return false;
		}
		#endregion

		#region sourceYAML -> C#	public bool LogOff()
		public bool LogOff(IAppContext env)
		{
			// The cleanup delegate and the false flag are passed to ShowLogin, which decides when
			// the delegate runs.
			NavigationHelper.ShowLogin(
                env.Find(RuleArgNames.CurrentMobilePage) as NavPage,
                () =>
                {
                    // The cleanup removes the stored reauth entry, asks the rights API to remove
                    // the security token, clears the client token held by the session and empties
                    // the view definition cache.
                    RuntimeEnvironment.Platform.RemoveSecureInformation("reauth");
                    CallableFactory.Call<IRightsApi>().RemoveSecurityToken(Guid.Empty);
                    Framework.Session.SecurityToken.ClientToken = null;
                    DefViewWorld.ClearCache();
                }, false);
			return true;
		}
		#endregion

		#region sourceYAML -> C#	public bool ShowRecord(Serializables.FromServerOnly.IRecord Record, RuleArgType.bool ShowAsRoot, RuleArgType.bool ShowReadOnly, RuleArgType.bool CarouselMode, RuleArgType.bool SetCardContentChanged)
		public bool ShowRecord(IAppContext env, IRecord record, bool showAsRoot, bool showReadOnly, bool carouselMode, bool setCardContentChanged)
		{
			// The change range may be absent from the context; the as cast then passes null on to
			// the model constructors.
			var changeRange = env.Find(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			// Object and catalogue records open as object/catalog cards.
			if (record.Type == StateTableType.Object || record.Type == StateTableType.Catalog)
			{
				// The record is cast directly to the reader type matching its Type, so a record
				// whose Type and class disagree throws InvalidCastException. The record itself
				// must not be null.
				var catModel = ObjCatModel.CreateWithExistingRecord((StateTableObjCatReader)record, changeRange);
				INavigatable nav;
				if (carouselMode)
				{
					nav = new CardObjCatCarouselPage(currentPage, catModel, showReadOnly);
				}
				else
				{
					nav = new CardObjCatPage(currentPage, catModel, showReadOnly);
				}
				if (setCardContentChanged) catModel.SetCardContentChanged();
				NavigationHelper.ShowPage(currentPage, nav);
				
				return true;
			}
			else if (record.Type == StateTableType.Trans)
			{
				var transReader = (StateTableTransReader)record;
				INavigatable nav;

				var tModel = new TransModel(changeRange, transReader);
				if (setCardContentChanged)
				{
					tModel.SetCardContentChanged();
				}

				if (carouselMode)
				{
					nav = new CardTransCarouselPage(currentPage, tModel, showReadOnly);
				}
				else
				{
					nav = new CardTransPage(currentPage, tModel, showReadOnly);
				}

				NavigationHelper.ShowPage(currentPage, nav);
				return true;
			}
			else if (record.Type == StateTableType.UTrans)
			{
				INavigatable nav;

				var utransReader = (StateTableUTransReader)record;
				var uModel = new UTransModel(record: utransReader, changeRange: changeRange);

				if (setCardContentChanged)
				{
					uModel.SetCardContentChanged();
				}

				if (carouselMode)
				{
					nav = new CardUTransCarouselPage(currentPage, uModel, showReadOnly);
				}
				else
				{
					nav = new CardUTransPage(currentPage, uModel, showReadOnly);
				}

				NavigationHelper.ShowPage(currentPage, nav);

				return true;
			}
			// Record types other than object, catalogue, trans and utrans open nothing and give
			// false.
			return false;
		}
		#endregion

		#region sourceYAML -> C#	public bool ShowNewRecord(RuleArgType.Int TableNo, Serializables.FromServerOnly.IRecord Parent, RuleArgType.bool ShowAsRoot)
		public bool ShowNewRecord(IAppContext env, int tableNo, IRecord parent, bool showAsRoot)
		{
			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			// The table number is looked up with TryGetValue, so an unknown table reaches the
			// null check below.
			DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNo, out var def);
			if (def == null)
			{
				DebugLog.Log(env, default(LogCategories), "ShowNewRecord", "unable to find table: " + tableNo);
				return false;
			}

			// The definition's concrete class picks the card: obj/cat tables get a fresh record,
			// trans tables need an obj/cat parent, and utrans tables need a trans parent. A parent
			// of the wrong kind is logged and gives false.
			if (def is CyroTix.DefLib.Access.Db.Impl.DefDbObjCat)
			{
				var objCatModel = ObjCatModel.CreateWithNewRecord(tableNo);
                var nav = new CardObjCatPage(currentPage, objCatModel);
				NavigationHelper.ShowPage(currentPage, nav);
				return true;
			}
			else if (def is CyroTix.DefLib.Access.Db.Impl.DefDbTrans)
			{
				var parentAsStateTableRecord = parent as StateTableObjCatReader;
				if (parentAsStateTableRecord == null)
				{
					DebugLog.Log(env, default(LogCategories), "ShowNewRecord", "a trans record for table: " + tableNo + " cannot be created with a obj/cat parent");
					return false;
				}
				var tModel = TransModel.CreateNewTrans(tableNo, parentAsStateTableRecord);
                var nav = new CardTransPage(currentPage, tModel);
				NavigationHelper.ShowPage(currentPage, nav);
				return true;
			}
			else if (def is CyroTix.DefLib.Access.Db.Impl.DefDbUTrans)
			{
				var parentAsTransReader = parent as StateTableTransReader;
				if (parentAsTransReader == null)
				{
					DebugLog.Log(env, default(LogCategories), "ShowNewRecord", "a trans record for table: " + tableNo + " cannot be created with a obj/cat parent");
					return false;
				}
				var uTemplate = UTransModel.CreateNewUTransTemplate(parentAsTransReader, tableNo);
                var nav = new CardUTransPage(currentPage, uTemplate);
				NavigationHelper.ShowPage(currentPage, nav);
				return true;
			}

			// A definition of any other class opens nothing.
			return false;
		}
		#endregion

		#region sourceYAML -> C#	public bool ShowRecordList(IList<Serializables.FromServerOnly.IRecord> RecordList, RuleArgType.bool ShowAsRoot, IList<RuleArgType.Int> HeaderFids)
		public bool ShowRecordList(ZalroNor.Context.IAppContext env, System.Collections.Generic.IList<IRecord> recordList, bool showAsRoot, System.Collections.Generic.IList<int> headerFids)
		{
			int? currentTableNo = null;
			// Every record must share the first record's table number; for example, tables 5, 5, 7
			// keep 5 after the first item and fail on the third with false.
			foreach (var item in recordList)
			{
				if (currentTableNo != null)
				{
					if (currentTableNo != item.Key.DefDbTableNo)
					{
						CyroTix.Process.Lib.Util.DebugLog.Log(env, default(LogCategories), "ShowRecordList", "all records need to have the same tableNumber");
						return false;
					}
				}
				// The ?? keeps the first table number once it is set, so later items are only
				// compared against it.
				currentTableNo = currentTableNo ?? item.Key.DefDbTableNo;
			}

			// Header field ids, when given, must all belong to the first record's table
			// definition, and a null list skips this check.
			IRecord firstItem = recordList.FirstOrDefault();
			if (firstItem != null && headerFids != null)
			{
				// The first record's definition FieldIds are the reference; for example, headers 1
				// and 3 pass only if both ids appear among them.
				if (!headerFids.All(firstItem.Key.DefDb().FieldIds.Contains))
				{
					DebugLog.Log(env, default(LogCategories), "ShowRecordList", "header fids need to have the same tableNumber");
					return false;
				}
			}

			var currentPage = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;

			NavPage nav;
			// An empty list leaves currentTableNo null, so -1 is tested instead. A table that is
			// neither trans nor utrans opens as an obj/cat list wrapping the whole record list.
			if (DefUtils.IsTrans(currentTableNo ?? -1))
			{
				nav = new CardTransPage(currentPage, new TransListModel(recordList), headerFids);
			}
			else if (DefUtils.IsUTrans(currentTableNo ?? -1))
			{
				nav = new CardUTransPage(currentPage, new UTransListModel(recordList), headerFids);
			}
			else
			{
				nav = new CardObjCatPage(currentPage, new ObjCatListModel(recordList), headerFids);
			}

			NavigationHelper.ShowPage(currentPage, nav);

			return true;
		}
		#endregion


		public bool ShowBrowser(IAppContext env, string url, string content, bool showAsRoot)
		{
			if (url.Contains("localhost"))
			{
				var userManager = Bootstrapper.Container.Resolve<IUserManager>();
				url = url.Replace("localhost", userManager.GetLatestUsedServerAddress()?.Address);
			}

			var parent = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;
			// Unlike the other root pages, the browser page always receives the current page as
			// parent. The URL is loaded through the action handed to the helper rather than in the
			// constructor.
			var browserPage = new BrowserPage(parent);
			var setBrowserUrlAction = new Action<INavigatable>((INavigatable p) =>
			{
				browserPage.NavigateTo(url);
			});

			if (showAsRoot)
			{
				NavigationHelper.ShowRootPage(parent, browserPage, setBrowserUrlAction);
			}
			else
			{
				NavigationHelper.ShowPage(parent, browserPage, setBrowserUrlAction);
			}

			return true;
		}

		public bool ShowLoadingOverlay(IAppContext env, string message, object action)
		{
			var parent = env.Find(RuleArgNames.CurrentMobilePage) as NavPage;
			if (parent == null) { return false; }
			// The action must arrive as a Func<object>; any other delegate type or null gives
			// false without showing the overlay.
			var actionFunc = action as Func<object>;
			if (actionFunc == null) { return false; }

            // True only means the work was handed to the page's LoadInForeground with the message;
            // it does not report the function's result.
            parent.LoadInForeground(() => actionFunc(), message);
            return true;
		}
    }
}
