/*
 * Hosts a transaction card page, showing either one TransModel as an editable or read-only card or
 * a list model in CardListView. The factory that BuildPage runs creates the view and stores it in
 * View. The page also carries the carousel index and carousel reference required by ICarouselable.
 */
using System;
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Table;
using CyroTix.DefLib.Access.View;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls.Navigation;
using CyroTix.Mobile.UI.Pages.Card.Carousel;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.Search;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public sealed class CardTransPage : CardPageAdapter, ICarouselable
    {
        #region properties

        public int? Index { get; set; }
        public CarouselBase Carousel { get; set; }

        public override string PageName => "Card";
        #endregion

        #region constructors

        public CardTransPage(NavPage previousPage, TransModel transModel, bool isReadOnlyMode = false)
            : base(previousPage, transModel.ObjCatTableNo, isReadOnlyMode)
        {
            // The title joins PagingInformation and CardName with one space, so values "P" and "N"
            // give "P N".
            BuildPage(previousPage, () => (Xamarin.Forms.View) (View = new CardTransView(transModel, this, isReadOnlyMode)),
                transModel.PagingInformation + " " + transModel.CardName);
        }

        /// <summary>
        /// The list form is always opened editable, and headerFids go to CardListView unchanged.
        /// </summary>
        public CardTransPage(NavPage previousPage, TransListModel listModel, IList<int> headerFids)
            : base(previousPage, listModel.TableNo,false)
        {
            BuildPage(previousPage, () => (Xamarin.Forms.View) (View = new CardListView(listModel, this, headerFids)), listModel.Title);
        }
        
        #endregion

        /// <summary>
        /// The base is not called, so the page's own ChangeRange and CurrentRecord entries are
        /// skipped; CardTransView adds them itself.
        /// </summary>
        public override void ExtendedRuleContext(IAppContext env)
        {
            View?.ExtendedRuleContext(env);
        }
    }
}
