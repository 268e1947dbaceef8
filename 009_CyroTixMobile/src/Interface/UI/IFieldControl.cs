/*
 * Describes a card field control bound to a Field. It has layout and state properties and links to
 * its CardViewAdapter and parent view. It loads its value from a CardModelAdapter and raises an
 * Active event with focus arguments.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.Interface.UI
{
    public interface IFieldControl
    {
        event EventHandler<FocusEventArgs> Active;

        void SetValueFromModel(CardModelAdapter model);

        bool IsVisible { get; set; }
        Element Parent { get; set; }
        bool IsEnabled { get; set; }
        Field Field { get; }
        double WidthRequest { get; set; }
        double HeightRequest { get; set; }
        CardViewAdapter Card { get; set; }
        View ParentControl { get; set; }
        bool IsRequired { get; set; }
        bool IsEditable { get; set; }

        bool SetFocusedFieldValue();
    }
}
