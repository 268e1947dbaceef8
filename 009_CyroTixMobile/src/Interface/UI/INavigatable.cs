/*
 * Describes a disposable page link chained through Previous. Its BeforeShowNext hook receives the
 * navigate action to run.
 */
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.Interface.UI
{
    public interface INavigatable : IDisposable
    {
        INavigatable Previous { get; set; }

        void BeforeShowNext(INavigatable toShow, Action navigate, object argument);

        INavigation Navigation { get; }

        Page Page { get; }

        bool BackButtonPressed();
    }
}
