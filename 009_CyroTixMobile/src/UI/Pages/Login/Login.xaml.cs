/*
 * Builds the login screen as a tabbed page with three tabs in fixed order: manual entry, QR entry
 * and an info tab. Each entry view gets its hosting ContentPage so it can show alerts there. The
 * info tab reuses InfoView, whose footer is built in its own constructor, and adds to it a framed
 * grid of label pairs showing the product version.
 */
using LangHelper = CyroTix.MultiLang.LangHelper;

namespace CyroTix.Mobile.UI.Pages.Login
{
    using Controls.Primitive;
    using Settings;
    using Toolkit.Util;

    using System.Collections.Generic;
    using System.Linq;

    using Xamarin.Forms;

    public class Login : CustomTabbedPage
    {
        public Login()
        {
            // set background color and title
            this.Title = "lanrono";
            // Colors come from UiConst so the login tabs share one look; every tab page below also
            // uses UiConst.LoginBackgroundColor.
            this.BackgroundColor = UiConst.LoginBackgroundColor;
            this.BarBackgroundColor = UiConst.LoginBarBackgroundColor;
            this.BarTextColor = UiConst.LoginBarTextColor;
            this.SelectedBarTextColor = UiConst.LoginSelectedBarTextColor;

            // add the manual page
            var manualPage = new ContentPage
            {
                Title = LangHelper.T("7539#Manuell"),
                BackgroundColor = UiConst.LoginBackgroundColor
            };
                
            // ContainerPage is set to the same page the view becomes content of.
            manualPage.Content = new ManualEntryView
            {
                ContainerPage = manualPage
            };
            this.Children.Add(manualPage);

            // add the qr page
            var qrPage = new ContentPage
            {
                Title = "QR",
                BackgroundColor = UiConst.LoginBackgroundColor
            };
            qrPage.Content = new QrEntryView
            {
                ContainerPage = qrPage
            };
            this.Children.Add(qrPage);
            
            // Added last, so the info tab comes third, after manual and QR.
            this.AddInfoPage();
        }        

        private void AddInfoPage()
        {
            var mainPage = new ContentPage
            {
                Title = LangHelper.T("2#Info"),
                BackgroundColor = UiConst.LoginBackgroundColor
            };

            // Each entry becomes one grid row, with the key as the left label and the value as the
            // right one; adding an entry adds a row.
            var properties = new Dictionary<string, string>
                                 {
                                     {
                                         LangHelper.T("389#Version") + ":",
                                         $"{Util.GetProductVersion()}"
                                     }
                                 };

            var frame = new Frame
            {
                Margin = new Thickness(20),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.FromHex("#3A9CCE"),
                HasShadow =  false
            };
                
            var grid = new Grid();
            // Column 0 holds the keys at a fixed 100 units, column 1 is a 5-unit gap and column 2
            // sizes itself to the values.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });            
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });            
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Keys and Values of a Dictionary enumerate in matching order, so index i pairs each
            // key with its own value; with the single version entry the loop builds row 0 only.
            var propertyKeys = properties.Keys.ToArray();
            var propertyValues = properties.Values.ToArray();
            for (int i = 0; i < properties.Count; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var keyLabel = new Label
                {
                    Text = propertyKeys[i]
                };

                Grid.SetColumn(keyLabel, 0);
                Grid.SetRow(keyLabel, i);

                grid.Children.Add(keyLabel);

                var valueLabel = new Label
                {
                    Text = propertyValues[i]
                };

                Grid.SetColumn(valueLabel, 2);
                Grid.SetRow(valueLabel, i);

                grid.Children.Add(valueLabel);
            }

            frame.Content = grid;
            
            var infoView = new InfoView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ContainerPage = mainPage, 
            };

            // Gives the frame the whole width and height of the InfoView layout, whose footer the
            // InfoView constructor already placed at the bottom.
            infoView.RelativeLayout.Children.Add(
                frame,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(r => r.Width),
                Constraint.RelativeToParent(r => r.Height));
            mainPage.Content = infoView;

            this.Children.Add(mainPage);
        }
    }
}
