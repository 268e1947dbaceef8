/*
 * Builds the Info panel shown inside an InfoPage. The constructor hands the page a background step
 * that collects the version, user id and install id into InfoValues, plus a follow-up that lays
 * those pairs out as a grid inside a bordered frame. The view has no built content until that
 * follow-up runs. StaticButtons supplies two buttons whose handlers resolve IMessagingService from
 * the container, either to send the log archive or to delete logs after the user confirms.
 * Exceptions from layout and button handling are logged and reported through an alert instead of
 * being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Unity;

using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Interface.Media;

using CyroTix.MultiLang;

using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Mobile.UI.Pages.Info;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Toolkit.Util;
using CyroTix.Framework.Session;

using DisplayMessage = CyroTix.Mobile.UI.Settings.UiResource.DisplayMessage;

namespace CyroTix.Mobile.UI.Pages
{
    public partial class InfoView : ContentView, IContentView
    {
        #region Constructor

        public InfoView(InfoPage page)
        {
            // Assigned before anything else because the background callbacks and every alert in
            // this class read ContainerPage.
            ContainerPage = page;
            InitializeComponent();

            page.Header.Title = LangHelper.T("2#Info");

            BackgroundColor = UiConst.LoginBackgroundColor;

            // Each key is a translated label with a colon appended. Two labels that translated to
            // the same text would make the collection initializer throw on the duplicate key.
            Action executeBeforeSync = () => {
                InfoValues = new Dictionary<string, string>(){ 
                { LangHelper.T("389#Version") + ":", Util.GetProductVersion().ToString() } ,
                { LangHelper.T("2161#Username") + ":", SecurityToken.FromThread().UserId },
                { LangHelper.T("700#InstallId") + ":", SecurityToken.FromThread().InstallId }
                };
            };

            // CreateContent reads InfoValues, so it relies on executeBeforeSync having filled it.
            // If InfoValues is still null, the Keys access throws and the catch block in
            // CreateContent shows the warning alert.
            Action updateSingleton = () => { CreateContent(); };

            ContainerPage.LoadInBackground(executeBeforeSync, "Loading application details.", updateSingleton);
        }
        #endregion

        #region Public Properties

        public Dictionary<string, string> InfoValues { get; set; }

        public NavPage ContainerPage { get; set; }

        /// <summary>
        /// Each read builds a new list. The first button's label and icon depend on whether the
        /// idiom is Desktop, but both variants call EmailSendTapped.
        /// </summary>
        public List<CustomButtonModel> StaticButtons
        {
            get
            {
                return new List<CustomButtonModel>() { new CustomButtonModel(Device.Idiom == TargetIdiom.Desktop ? LangHelper.T("9413#Logs zeigen") : LangHelper.T("9230#Logs senden") , Device.Idiom==TargetIdiom.Desktop ? "CyroTix.Mobile.Resources.Folder.folder_open.png" : "CyroTix.Mobile.Resources.Email.email.png", EmailSendTapped, null),
                    new CustomButtonModel(LangHelper.T("9389#Logs zurücksetzen"), "CyroTix.Mobile.Resources.Navigation.reset.png", ResetLogsTapped, null) };
            }
        }
        #endregion

        #region UpdateSingleton

        private void CreateContent()
        {
            try
            {
                var rootFrame = new Frame
                {
                    Margin = new Thickness(20),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    BorderColor = Color.FromHex("#3A9CCE"),
                    HasShadow = false
                };

                var rootGrid = new Grid();
                // Column 0 (140 wide) holds the labels, column 1 is an empty 5-unit gap, and
                // column 2 sizes itself to the values.
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 140 });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 5 });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });


                // A Dictionary enumerates Keys and Values in the same order while it is unchanged,
                // so infoKeys[i] and infoValues[i] belong to the same entry.
                var infoKeys = InfoValues.Keys.ToArray();
                var infoValues = InfoValues.Values.ToArray();

                // Adds one auto-height row per entry, so the three collected entries fill rows 0,
                // 1 and 2.
                for (int i = 0; i < InfoValues.Count; i++)
                {
                    rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    var nameLabel = new Label()
                    {
                        Text = infoKeys[i]
                    };
                    Grid.SetColumn(nameLabel, 0);
                    Grid.SetRow(nameLabel, i);
                    rootGrid.Children.Add(nameLabel);

                    var valueLabel = new Label()
                    {
                        Text = infoValues[i]
                    };
                    Grid.SetColumn(valueLabel, 2);
                    Grid.SetRow(valueLabel, i);
                    rootGrid.Children.Add(valueLabel);
                }

                rootFrame.Content = rootGrid;


                // The frame is fully built before it is assigned, so Content changes in a single
                // step.
                Content = rootFrame;
            }
            catch(Exception ex)
            {
                LogWrapper.LogException(ex, "unable to create the content for Info page, Method: CreateContent", LogCategories.Threading);

                AlertHelper.DisplayAlert(ContainerPage, DisplayMessage.AlertWarningTitle, DisplayMessage.InfoPageCreateContentFailed, null, DisplayMessage.AlertCancelText);
            }
        }
        #endregion

        #region StaticButtons

        private async void EmailSendTapped(object s, EventArgs e)
        {
            try
            {
                await AnimationHelper.AnimatePress(s);
                var MessagingService = Bootstrapper.Container.Resolve<IMessagingService>();
                // A false result shows the "no logs to send" warning, and only when a page is
                // available to host it.
                if (!await MessagingService.SendLogArchiveToEmail() && ContainerPage != null) { AlertHelper.DisplayAlert(ContainerPage, DisplayMessage.AlertWarningTitle, DisplayMessage.LoginNoLogsToSend, null, DisplayMessage.AlertCancelText); }
            }
            catch(Exception ex)
            {
                LogWrapper.LogException(ex, "unable to send email, Method: EmailSendTapped", LogCategories.Threading);

                if (ContainerPage != null)
                {
                    AlertHelper.DisplayAlert(ContainerPage, DisplayMessage.AlertWarningTitle, DisplayMessage.LoginSendEmailWithLogArchive, null, DisplayMessage.AlertCancelText);
                }
            }
        }

        private async void ResetLogsTapped(object s, EventArgs e)
        {
            try
            {
                await AnimationHelper.AnimatePress(s);

                var messegner = Bootstrapper.Container.Resolve<IMessagingService>();

                // If a log file exists, deletion happens only inside the callback passed to the
                // Yes/No alert. With no page attached, nothing is shown and nothing is reset.
                if (messegner.CheckLogFileExistence())
                {
                    if (ContainerPage != null)
                    {
                        AlertHelper.DisplayAlert(ContainerPage, DisplayMessage.AlertWarningTitle, DisplayMessage.LoginAreYouSureToDeleteLogs,
                            DisplayMessage.AlertYesText, DisplayMessage.AlertNoText, async () => await messegner.ResetLogs());
                    }
                }
                else
                {
                    // Without a log file there is nothing to confirm, so a plain OK alert is
                    // shown. The null-conditional skips it when no page is set.
                    ContainerPage?.DisplayAlert(DisplayMessage.AlertInfoTitle, DisplayMessage.LoginThereIsNoLogFileToReset, DisplayMessage.AlertOkText);
                }
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to reset logs, Method: ResetLogsTapped", LogCategories.Threading);

                if (ContainerPage != null)
                {
                    AlertHelper.DisplayAlert(ContainerPage, DisplayMessage.AlertWarningTitle, DisplayMessage.LoginSendEmailWithLogArchive, null, DisplayMessage.AlertCancelText);
                }
            }
        }
        #endregion
    }
}
