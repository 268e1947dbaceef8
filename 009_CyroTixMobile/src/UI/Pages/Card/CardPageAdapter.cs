/*
 * Base for card pages that host one ICardView inside a vertical ScrollView. BuildPage runs the
 * subclass's view factory, keeps the created view as InnerView and displays it at once on Android,
 * while other platforms display it on the first OnAppearing. Before navigating away,
 * BeforeShowNext decides whether the view should be asked about saving changes. Dispose releases
 * the view and then its model.
 */
using System;
using ZalroNor.Context;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls.Navigation;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using Xamarin.Forms;
using DisplayMessage = CyroTix.Mobile.UI.Settings.UiResource.DisplayMessage;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public abstract class CardPageAdapter : NavPageWithSearchBar, ICardPage
    {
        #region private properties

        /// <summary>
        /// Set on the first OnAppearing so that DisplayPage runs once, even when OnAppearing fires
        /// again.
        /// </summary>
        private bool _isAppeared;
        /// <summary>
        /// Read on both this page and the next one to detect a switch from read-only to editing the
        /// same model.
        /// </summary>
        protected bool IsReadOnlyMode;


        #endregion

        #region constructors

        protected CardPageAdapter(NavPage previous, int objTableNo, bool isReadOnlyMode)
            : base(previous, objTableNo)
        {
            IsReadOnlyMode = isReadOnlyMode;
        }

        #endregion

        #region properties

        public ICardView View { get; protected set; }

        public ICardView InnerView { get; private set; }

        /// <summary>
        /// Reads through View, while Model reads through InnerView; both throw
        /// NullReferenceException until BuildPage has set them.
        /// </summary>
        public int TableNo => View.InnerModel.TableNo;
        public ICardModel Model => InnerView.InnerModel;

        #endregion

        #region region Methods

        protected override void CustomButtons()
        {
        }

        protected override void CustomMenu()
        {
            View?.CustomMenu();
        }

        protected override void OnAppearing()
        {
            // Android returns before base.OnAppearing, because its display call already ran in
            // BuildPage.
            if (Device.RuntimePlatform == Device.Android)
                return; //for android the page is shown in BuildPage

            base.OnAppearing();
            if (_isAppeared) return;
            _isAppeared = true;
            InnerView.DisplayPage(true);
        }

        protected override void BuildPage(NavPage previousPage, System.Func<View> builtView, string title = null)
        {
            base.BuildPage(previousPage, () =>
                {
                    // InnerView is assigned only when the base invokes this callback, and the
                    // Android DisplayPage call below needs it already set.
                    var view = builtView();
                    InnerView = (ICardView) view;
                    return WrapInScrollView(view);
                },
                title);

            if (Device.RuntimePlatform == Device.Android)
                InnerView.DisplayPage(true); 
        }

        public override void ExtendedRuleContext(IAppContext env)
        {
            base.ExtendedRuleContext(env);
            // Subclass pages that override this without calling base skip these two entries.
            env.Add(Model.ChangeRange, RuleArgNames.ChangeRange);
            env.Add(Model.ModelRecord, RuleArgNames.CurrentRecord);
        }

        /// <summary>
        /// Disposes the view first, then the model. Any exception, including one from an unset
        /// InnerView, is logged and swallowed, so Dispose does not throw.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                (View as IDisposable)?.Dispose();
                Model.Dispose();
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to dispose CardTransModel");
            }
        }

        public override void BeforeShowNext(INavigatable toShow, Action continueNavigation, object argument)
        {
            // Navigation continues without a save prompt when the next page is a card subpage,
            // shares this card's change range, or is the editable version of this read-only card.
            // Otherwise ShowSaveChanges receives continueNavigation and decides when to continue.
            if (toShow is ICardSubPage ||
                IsChangeRangeTransfered(toShow) ||
                IsNextPageForEditingCurrent(toShow))
            {
                continueNavigation();
            }
            else
            {
                InnerView.ShowSaveChanges(toShow, continueNavigation);
            }
        }

        private bool IsChangeRangeTransfered(INavigatable nextPage)
        {
            // Compares the change range ids of both inner models; a next page that is not a card
            // page never matches.
            if (nextPage is CardPageAdapter page &&
                page.InnerView.InnerModel.ChangeRangeId == this.InnerView.InnerModel.ChangeRangeId)
                return true;

            return false;
        }

        private bool IsNextPageForEditingCurrent(INavigatable nextPage)
        {
            // Uses reference equality on the inner model: true only when both pages show the same
            // model object, this page is read-only and the next page is editable.
            return nextPage is CardPageAdapter page &&
                   page.InnerView.InnerModel == this.InnerView.InnerModel &&
                   this.IsReadOnlyMode &&
                   !page.IsReadOnlyMode;

        }

        #endregion

        /// <summary>
        /// Fills both directions and scrolls vertically, so content taller than the screen can be
        /// scrolled into view.
        /// </summary>
        public static View WrapInScrollView(View view)
        {
            return new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical,
                Content = view
            };
        }
    }
}
