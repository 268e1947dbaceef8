/*
 * Hosts an EditorView on a navigation page, with a footer whose single save item returns to the
 * previous page. The page reports its outcome through the Completed delegate, and the caller then
 * reads Text. When navigation leaves the page, BeforeShowNext checks the view's TextHasChanged
 * flag: unchanged text raises Completed and continues, while changed text prompts the user to
 * save, and only a yes answer raises Completed. The save icon clears the flag before going back,
 * so the edit counts as saved.
 */
using System;
using System.Collections.Generic;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.TextEditor
{
    using Helper.UI;
    using MultiLang;
    using static Settings.UiResource;

    public class EditorEntryPage : NavPage, ICardSubPage
    {
        private EditorView _editorView;
        private Image saveIcon;

        public EditorEntryPage(NavPage previousPage, string text)
        {
            // The view is created inside BuildPage's factory. FooterView is assigned in the
            // initializer, after the EditorView constructor has added the editor, and the footer
            // setter needs that editor in place before it will attach the footer.
            BuildPage(previousPage,
                () =>
                {
                    _editorView = new EditorView(text)
                    {
                        FooterView = CreateFooterView(),
                        TextHasChanged = false,
                        ContainerPage = this
                    };
                    return _editorView;
                }, null);
            Header.IsHomeActive = false;
        }

        public override void BeforeShowNext(INavigatable currentPage, Action continueNavigation, object argument)
        {
            // Completed is raised even when nothing changed, so the caller also writes back
            // unchanged text.
            if (_editorView.TextHasChanged)
            {
                var containerPage = _editorView?.ContainerPage;
                // Without a container page no alert can be shown, and the method returns without
                // calling continueNavigation.
                if (containerPage == null)
                    return;
                AlertHelper.DisplayAlert(containerPage, DisplayMessage.AlertWarningTitle,
                    LangHelper.T("8865#Sie haben ungespeicherte Änderungen. Sollen sie gespeichert werden?"),
                    DisplayMessage.AlertYesText, DisplayMessage.AlertNoText,
                    () =>
                    {
                        // SaveTap_Tapped is async void and is not awaited here. It clears the flag
                        // and navigates back on its own, while Completed is raised as soon as the
                        // call returns.
                        SaveTap_Tapped(saveIcon, null);
                        Completed?.Invoke(this, null);
                    }, () =>
                    {
                        // Answering no continues navigation without raising Completed, so the
                        // edited text is dropped and the model keeps its value.
                        continueNavigation.Invoke();
                    });
            }
            else
            {
                Completed?.Invoke(this, null);
                continueNavigation.Invoke();
            }
        }

        public string Text
        {
            get => _editorView.Text;
            set => _editorView.Text = value;
        }

        public override string PageName => "EditorEntry";

        /// <summary>
        /// Builds a footer 60 units high with one 60-wide column: a 40x40 save icon above a small
        /// caption. The column is iconSize + textGap = 52 units high, and the caption's negative
        /// top margin pulls it up under the icon.
        /// </summary>
        public FooterView CreateFooterView()
        {
            var localBuildinFooter = new FooterView
            {
                Padding = new Thickness(5, 0, 5, 0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = UiConst.FooterBackgroundColor,
                HeightRequest = 60
            };
            var iconSize = 40;
            var parentWidth = 60;
            var textGap = 12;
            var textMargin = new Thickness(0, -8, 0, 0);
            var fontSize = 10;
            var fontFamily = "Helvetica";
            var footerColor = Color.FromHex("#4C4C4C");

            var tapGestureRecognizer_save = new TapGestureRecognizer();
            tapGestureRecognizer_save.Tapped += SaveTap_Tapped;

            // The icon is kept in a field so that BeforeShowNext can pass it to SaveTap_Tapped as
            // the sender to animate.
            saveIcon = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.save.png"),
                HeightRequest = iconSize,
                WidthRequest = iconSize,
                GestureRecognizers = { tapGestureRecognizer_save }
            };
            // NavItems is assigned after HeightRequest is set above, because FooterView turns the
            // footer height into a constant vertical offset at the moment the items are set.
            localBuildinFooter.NavItems = new List<StackLayout>()
            {
                new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Vertical,
                    WidthRequest = parentWidth,
                    HeightRequest = iconSize + textGap,
                    Children = { saveIcon,
                        new Label()
                        {
                            Margin = textMargin,
                            LineBreakMode = LineBreakMode.NoWrap,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            Text = LangHelper.T("8860#Erledigt"),
                            TextColor = footerColor,
                            FontSize = fontSize,
                            FontFamily = fontFamily
                        }
                    }
                }
            };
            return localBuildinFooter;
        }

        private async void SaveTap_Tapped(object sender, EventArgs e)
        {
            await AnimationHelper.AnimatePress(sender);
            // Clearing the flag before Back means any later BeforeShowNext takes the unchanged
            // path and raises Completed without prompting.
            _editorView.TextHasChanged = false;
            NavigationHelper.Back(this);
        }

        /// <summary>
        /// Completed is a public delegate field rather than an event, so callers add handlers with
        /// += but can also replace it outright.
        /// </summary>
        public EventHandler Completed;
    }
}
