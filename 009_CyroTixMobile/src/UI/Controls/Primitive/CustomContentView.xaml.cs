/*
 * Extends ContentView with a public ContentChanged field that holds a handler for View value
 * changes.
 */
using System;
using CyroTix.Mobile.Model.Event;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    public class CustomContentView : ContentView
    {
        public EventHandler<ValueChangedEventArgs<View>> ContentChanged;

    }
}
