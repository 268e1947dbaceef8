/*
 * Moves between pages that implement INavigatable by following a chain of Previous links, which
 * ShowPage sets before it pushes a page modally. Going back, home or to login unwinds that chain:
 * UnwindNavigationStack lets the current page run BeforeShowNext, disposes that page or the
 * carousel around it, and hands the previous page to a follow-up action. Root changes replace
 * App.MainPage, so App must be assigned before ShowLogin or ShowRootPage is used.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Carousel;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.Login;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.Toolkit.DB;
using Xamarin.Forms;

namespace CyroTix.Mobile.Helper.UI {
	/// <summary>
	/// Navigation helper can show and close pages.
	/// </summary>
	public static class NavigationHelper {

		public static Application App;

		/// <summary>
		/// Unwind navigation stack to the previous page
		/// </summary>
		public static void Back(INavigatable current, Action<INavigatable> afterShow = null) {
			// The unwind has already disposed the current page, so the modal pop is issued on the
			// previous page's Navigation. When there is no previous page, nothing is popped and
			// afterShow is not called.
			UnwindNavigationStack(current, async (newCurrent) => {
				if(newCurrent == null)
					return;
				await newCurrent.Navigation.PopModalAsync(false);
				afterShow?.Invoke(newCurrent);
			});
		}

		/// <summary>
		/// Walks the whole Previous chain. For a page inside a carousel, the carousel is disposed
		/// instead and its own Previous is followed, so the single pages of the carousel are not
		/// visited one by one.
		/// </summary>
		private static void DeepDisposePage(INavigatable page) {
			while(page is {}) {
				var isCarouselPage = IsPageWithinCarousel(page, out _);
				if(isCarouselPage)
					page = ((ICarouselable) page).Carousel;

				page.Dispose();
				page = page.Previous;
			}
		}

		public static void ShowLogin(INavigatable current, Action afterShow = null, bool forceLogout = true) {
			// A forced logout disposes the entire chain at once, without running the current
			// page's BeforeShowNext. Otherwise the stack is unwound first, and afterShow runs
			// before the remaining chain is disposed.
			if(forceLogout) {
				DeepDisposePage(current);
				App.MainPage = new LoginPage();
			} else
				UnwindNavigationStack(current, (newCurrent) => {
					afterShow?.Invoke();
					DeepDisposePage(newCurrent);
					App.MainPage = new LoginPage();
				});
		}

		public static void ShowHome(INavigatable current) {
			// Without a current page there is nothing to dispose, so the home page is opened
			// directly.
			if(current == null) {
				MobileRules.HomePage(null);
				return;
			}

			UnwindNavigationStack(current, (newCurrent) => {
				DeepDisposePage(newCurrent);
				MobileRules.HomePage(null);
			});
		}

	
		public static void ShowRootPage(INavigatable current, INavigatable toShow, Action<INavigatable> afterShow = null) {
			UnwindNavigationStack(current, (newCurrent) => {
				// The unwind has already disposed the current page; toShow becomes the root, and
				// its Previous is not set here.
				App.MainPage = toShow.Page;
				afterShow?.Invoke(toShow);
			});
		}

		public static void ShowPage(INavigatable current, INavigatable toShow, Action<INavigatable> afterShow = null, object argument = null) {
			if(current == null) {
				ShowRootPage(null, toShow, afterShow);
				return;
			}

			current.BeforeShowNext(toShow, async () => {
				// Linking Previous before the push is what lets Back and UnwindNavigationStack
				// find their way back later.
				toShow.Previous = current;
				await current.Navigation.PushModalAsync(toShow.Page, false);
				afterShow?.Invoke(toShow);
			}, argument);
		}

		public static void ShowPage(INavigatable current, Func<INavigatable> toShowFunc, Action<INavigatable> afterShow = null, object argument = null) {
			try {
				// The page is built inside the try, so a failure in the factory is logged and
				// shown to the user as an alert instead of being passed to the caller.
				var page = toShowFunc.Invoke();

				if(current == null) {
					ShowRootPage(null, page);
				} else
					current.BeforeShowNext(page, async () => {
						page.Previous = current;
						await current.Navigation.PushModalAsync(page.Page, false);
						afterShow?.Invoke(page);
					}, argument);
			} catch(Exception ex) {
				LogWrapper.LogException(ex, "unable to navigate to card-search page, Method");

				// The alert is sent to the main thread and is shown only when there is a current
				// page to show it on.
				Device.BeginInvokeOnMainThread(() => {
					if(current != null)
						AlertHelper.DisplayAlert(current.Page, UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.HomeGoToCardSearchPageFailed, null, UiResource.DisplayMessage.AlertCancelText, null, null);
				});
			}

		}

		private static void UnwindNavigationStack(INavigatable current, Action<INavigatable> nextAction, object argument = null) {
			// On a root page, or with no page at all, there is nothing to unwind, and the
			// follow-up action receives null.
			if(current == null || current.Previous == null) {
				nextAction(null);
				return;
			}

			current.BeforeShowNext(current?.Previous, () => {
				var isCarouselPage = IsPageWithinCarousel(current, out _);

				// For a page inside a carousel, the carousel is disposed and its Previous is used,
				// so the whole carousel is left in one step.
				if(isCarouselPage)
					current = ((ICarouselable) current).Carousel;

				current?.Dispose();
				var currentPrevious = current?.Previous;
				nextAction(currentPrevious);
			}, argument);
		}

		public static void PreloadAndToCardDetails(NavPage current, int tableNo, Guid? guid = null, bool isReadOnlyMode = true) {
			// The model is loaded in the background while a loading message is shown. Without a
			// guid a new record is created for tableNo; with one, the record is loaded by its
			// unique id.
			current.LoadInBackground(() => {
				ObjCatModel model;
				if(guid is null)
					model = ObjCatModel.CreateWithNewRecord(tableNo);
				else
					model = (ObjCatModel) ObjCatModel.LoadWithUniqueIdAndCreateStack(tableNo, guid.Value);

				return model;
			}, LangHelper.T("1791#Lade Daten..."), (model) => {
				// A new record opens a single card page that honours isReadOnlyMode; an existing
				// record opens the carousel page, which does not receive that flag.
				if(model.IsNew)
					ShowPage(current, () => {
						return new CardObjCatPage(current, model, isReadOnlyMode);
					}
					);
				else
					ShowPage(current, new CardObjCatCarouselPage(current, model));
			});

		}

		/// <summary>
		/// tableNo is 0 whenever the page is not inside a carousel.
		/// </summary>
		public static bool IsPageWithinCarousel(INavigatable page, out int tableNo) {
			var carousel = (page as ICarouselable)?.Carousel;
			if(carousel != null) {
				tableNo = carousel.TableNo;
				return true;
			}

			tableNo = 0;
			return false;
		}

		/// <summary>
		/// True only when the page's inner view is a CardListView; tableNo then comes from that
		/// view's model.
		/// </summary>
		public static bool IsPageWithinList(INavigatable page, out int tableNo) {

			var view = (page as ICardPage)?.InnerView;

			if(view is CardListView clv) {
				tableNo = clv.InnerModel.TableNo;
				return true;
			}

			tableNo = 0;
			return false;
		}
	}
}
