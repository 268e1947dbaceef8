/*
 * Declares an internal contract that exposes a card page's inner ICardView and its table number.
 */
using CyroTix.Mobile.Interface.UI;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    internal interface ICardPage
    {
        ICardView InnerView { get; }
        int TableNo { get; }
    }
}
