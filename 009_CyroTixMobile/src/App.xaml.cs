/*
 * Builds the Xamarin.Forms application by loading its XAML, calling MainThreadInvoker.Init, and
 * opening the login screen; the lifecycle overrides are empty.
 */
using System;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Scripting;
using Xamarin.Forms;

namespace CyroTix.Mobile
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // If Init throws NotSupportedException, the exception is written to the console and
            // startup continues.
            try
            {
                MainThreadInvoker.Init();
            }
            catch (NotSupportedException e)
            {
                Console.WriteLine(e);
            }

            // This instance is handed to NavigationHelper before ShowLogin is called.
            NavigationHelper.App = this;
            NavigationHelper.ShowLogin(null, null, true);
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
