/*
 * Describes a card view: its ICardModel, an Active focus event, and a save-changes prompt shown
 * before navigation. It also covers displaying the page, setting up a custom menu, an extended
 * rule context, and looking up field controls by id.
 */
using ZalroNor.Context;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Pages.Card.Model;
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public interface ICardView
    {
        ICardModel InnerModel { get; }

        event EventHandler<FocusEventArgs> Active;

        void ShowSaveChanges(INavigatable toShow, Action continueNavigation);

        void SaveChangesSequence(SaveChangesResultContainer saveChangesResultContainer = null);

        void DisplayPage(bool subscribeToSerachBarEvents = true);

        void CustomMenu();

        void ExtendedRuleContext(IAppContext env);

        IFieldControl GetControl(int fId);
    }
}
