/*
 * Hosts an object-category card in a navigation page with a search bar, either as one record's
 * card or as a list of records. Each constructor hands BuildPage a factory that creates the view
 * and stores it in View as a side effect, so View is set only once BuildPage runs that factory.
 */
using System;
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Table;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls.Navigation;
using CyroTix.Mobile.UI.Pages.Card.Carousel;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.Search;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public sealed class CardObjCatPage : CardPageAdapter, ICarouselable
    {
        #region properties

        public int? Index { get; set; }
        public CarouselBase Carousel { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Single-record form: the card's title is the model's CardName, and read-only mode is
        /// passed both to the base page and to the view.
        /// </summary>
        public CardObjCatPage(NavPage previousPage, ObjCatModel model, bool isReadOnlyMode = false)
            : base(previousPage, model.ObjCatTableNo, isReadOnlyMode)
        {
            BuildPage(previousPage, () => (Xamarin.Forms.View) (View = new CardObjCatView(model, this, isReadOnlyMode)), model.CardName);
        }

        /// <summary>
        /// The list form is always opened editable, and headerFids go to CardListView unchanged.
        /// </summary>
        public CardObjCatPage(NavPage previousPage, ObjCatListModel model, IList<int> headerFids)
            : base(previousPage, model.TableNo, false)
        {
            BuildPage(previousPage, () => (Xamarin.Forms.View) (View = new CardListView(model, this, headerFids)), model.Title);
        }

        #endregion

        /// <summary>
        /// The base is not called, so only the view adds rule arguments; CardObjCatView adds
        /// ChangeRange and CurrentRecord itself.
        /// </summary>
        public override void ExtendedRuleContext(IAppContext env)
        {
            View?.ExtendedRuleContext(env);
        }

        public override string PageName => "Card";
    }
}
