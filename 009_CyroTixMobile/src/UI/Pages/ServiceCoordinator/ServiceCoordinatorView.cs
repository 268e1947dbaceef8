/*
 * Shows the Service Coordinator tree. On construction it sets the header title and starts a
 * background load of the favorites through the view model. When the load finishes, each top-level
 * group becomes a ServiceCoordinatorGroupItem, whose rows add themselves to ContentControl.
 * ContentControl is then placed in a scroll view that becomes the content.
 */
using System.Collections.Generic;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.MultiLang;
using CyroTix.Selection.Common.ServiceCoordinator;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.ServiceCoordinator
{
    public class ServiceCoordinatorView : ContentView, IContentView
    {
        public ServiceCoordinatorViewModel ViewModel { get; }

        public NavPage ContainerPage { get; set; }

        public List<CustomButtonModel> StaticButtons { get { return null; } }

        /// <summary>
        /// Holds only the top-level groups; nested groups live in their parents' Items.
        /// </summary>
        public List<ServiceCoordinatorGroupItem> ScGroupItems = new List<ServiceCoordinatorGroupItem>();

        public StackLayout ContentControl = new StackLayout();

        public ServiceCoordinatorView(ServiceCoordinatorPage page)
        {
            ContainerPage = page;
            page.Header.Title = LangHelper.T("1875#Service Coordinator");
            ViewModel = new ServiceCoordinatorViewModel();
            BindingContext = ViewModel;
            Refresh();
        }

        public void Refresh()
        {
            ContainerPage.LoadInBackground(
                () =>
                {
                    ViewModel.Refresh();
                },
                LangHelper.T("6622#Daten werden geladen..."),
                () =>
                {
                    BackgroundColor = Color.FromHex("#E3EDF0");
                    var scrollView = new ScrollView();
                    foreach (GroupInfo groupInfo in ViewModel.Items)
                    {
                        // A zero Thickness marks the root level, and each nested level indents
                        // from there.
                        ScGroupItems.Add(new ServiceCoordinatorGroupItem(this, new Thickness(), groupInfo));
                    }

                    scrollView.Content = ContentControl;
                    Content = scrollView;
                });
        }
    }
}
