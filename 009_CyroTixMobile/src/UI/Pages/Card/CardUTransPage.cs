/*
 * Hosts a card page for a UTransModel or a UTransListModel, building the view through BuildPage
 * like the other card pages. It does not override ExtendedRuleContext, so the base page adds
 * ChangeRange and CurrentRecord from InnerView's model.
 */
using System.Collections.Generic;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.Navigation;
using CyroTix.Mobile.UI.Pages.Card.Carousel;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;
using CyroTix.Mobile.UI.Pages.Card.Model;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public sealed class CardUTransPage : CardPageAdapter, ICarouselable
    {

        #region constructors

        public CardUTransPage(NavPage previousPage, UTransModel model, bool isReadOnlyMode = false)
            : base(previousPage, model.ObjCatTableNo, isReadOnlyMode)
        {
            {
                CardUTransView view;
                // The title joins PagingInformation and CardName with one space.
                BuildPage(previousPage, () => (Xamarin.Forms.View) (View = view = new CardUTransView(model, this, isReadOnlyMode)),
                                model.PagingInformation + " " + model.CardName);
            }
        }

        public CardUTransPage(NavPage previousPage, UTransListModel listModel, IList<int> headerFids)
            : base(previousPage, listModel.TableNo, false)
        {
            // The list form is always opened editable, and headerFids go to CardListView
            // unchanged.
            BuildPage(previousPage, () => (Xamarin.Forms.View) (View = new CardListView(listModel, this, headerFids)), listModel.Title);
        }

        #endregion

        #region properties

        public int? Index { get; set; }
        public CarouselBase Carousel { get; set; }
        public override string PageName => "Card";

        #endregion
    }
}
