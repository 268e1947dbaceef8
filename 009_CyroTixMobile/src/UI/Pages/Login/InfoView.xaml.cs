/*
 * Builds the info tab's content view: a relative layout with a footer bar of two image buttons,
 * one for getting at the log archive and one for resetting logs. The constructor loads the XAML
 * first and then builds the footer, so ContentStack exists before children are added to it. Both
 * tap handlers resolve IMessagingService from the Bootstrapper container on each tap. They report
 * outcomes through alerts on ContainerPage, which the caller must set; while it is null the alerts
 * are skipped.
 */
namespace CyroTix.Mobile.UI.Pages.Login
{
    using Dependency;
    using Helper.UI;
    using Interface.Media;
    using Model;
    using MultiLang;
    using System;
    using System.Collections.Generic;
    using Unity;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// defines the <see cref="InfoView" />.
    /// </summary>
    public partial class InfoView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoView"/> class.
        /// </summary>
        public InfoView()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, since the footer is added to ContentStack, which
            // the XAML load creates.
            this.CreateFooterView();
        }

        /// <summary>
        /// Page that hosts this view; alerts only appear once it is set, as every DisplayAlert call
        /// goes through the null-conditional operator.
        /// </summary>
        public Page ContainerPage { get; set; }

        /// <summary>
        /// Exposes the XAML layout so a caller can add children beside the footer, as the Login
        /// page does with its info frame.
        /// </summary>
        public RelativeLayout RelativeLayout => ContentStack;
        /// <summary>
        /// The CreateFooterView.
        /// </summary>
        private void CreateFooterView()
        {
            // Each model carries the label, embedded image resource name and tap handler of one
            // button, in display order.
            List<CustomButtonModel> buttonImages = this.GetInfoPageButtons();

            // create the button and add it to a button layout
            List<RelativeLayout> customButton = new List<RelativeLayout>();
            foreach (CustomButtonModel button in buttonImages)
            {
                // Turns one model into a footer cell; the image is loaded from the embedded
                // resource name and the action is wired as its tap handler.
                RelativeLayout relativeLayout =
                    ButtonBarHelper.CreateButtonFooter(
                        ButtonBarHelper.CreateButtonImageFromResource(button.Image),
                        button.Label,
                        button.Action);
                customButton.Add(relativeLayout);
            }

            // create the footer layout with buttons
            var footerView = new Controls.Navigation.NavFooterView
            {
                Padding = new Thickness(
                    5,
                    0,
                    5,
                    0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = UI.Settings.UiConst.FooterBackgroundColor,
                HeightRequest = ButtonBarHelper.BarHeight * 1.5,
                NavItems = customButton,
            };
            // Pins the footer to the bottom edge at full width: y is parent height minus the
            // requested height, e.g. a parent 800 high with a footer of 90 puts it at y 710,
            // filling down to 800.
            ContentStack.Children.Add(
                footerView,
                Constraint.Constant(0),
                Constraint.RelativeToParent(p => p.Height - footerView.HeightRequest),
                Constraint.RelativeToParent(p => p.Width),
                Constraint.Constant(footerView.HeightRequest));
        }

        private List<CustomButtonModel> GetInfoPageButtons()
        {
            // The first button depends on Device.Idiom: on desktop it gets a folder icon and a
            // different label, elsewhere an email icon; both variants call EmailSendTapped.
            return new List<CustomButtonModel>
            {
                (new CustomButtonModel(
                    Device.Idiom == TargetIdiom.Desktop ? LangHelper.T("9413#Logs zeigen") : LangHelper.T("9230#Logs senden"),
                    Device.Idiom == TargetIdiom.Desktop ? "CyroTix.Mobile.Resources.Folder.folder_open.png" : "CyroTix.Mobile.Resources.Email.email.png",
                    this.EmailSendTapped)),
                (new CustomButtonModel(
                    LangHelper.T("9389#Logs zurücksetzen"),
                    "CyroTix.Mobile.Resources.Navigation.reset.png",
                    this.ResetLogsTapped)),
            };
        }

        /// <summary>
        /// Plays the press animation, then asks the messaging service to send the log archive; a
        /// false result means nothing was sent and brings up a warning alert.
        /// </summary>
        private async void EmailSendTapped(
            object s,
            EventArgs e)
        {
            try
            {
                await AnimationHelper.AnimatePress(s);

                var messegner = Bootstrapper.Container.Resolve<IMessagingService>();
                var result = await messegner.SendLogArchiveToEmail();
                if (!result)
                {
                    this.ContainerPage?.DisplayAlert(
                        UI.Settings.UiResource.DisplayMessage.AlertWarningTitle,
                        UI.Settings.UiResource.DisplayMessage.LoginNoLogsToSend,
                        null,
                        UI.Settings.UiResource.DisplayMessage.AlertCancelText,
                        null,
                        null);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the animation, the service resolution or the sending lands here
                // and is logged before the user sees a warning.
                Framework.Logging.LogWrapper.LogException(ex, "unable to send email, Method: EmailSendTapped");
                this.ContainerPage?.DisplayAlert(
                    UI.Settings.UiResource.DisplayMessage.AlertWarningTitle,
                    UI.Settings.UiResource.DisplayMessage.LoginSendEmailWithLogArchive,
                    null,
                    UI.Settings.UiResource.DisplayMessage.AlertCancelText,
                    null,
                    null);
            }
        }

        /// <summary>
        /// Only offers a reset when a log file exists; the reset itself runs in the callback after
        /// the user confirms, otherwise an info alert says there is nothing to reset.
        /// </summary>
        private async void ResetLogsTapped(
            object s,
            EventArgs e)
        {
             try
             {
                 await AnimationHelper.AnimatePress(s);
                 var messegner = Bootstrapper.Container.Resolve<IMessagingService>();

                 if (messegner.CheckLogFileExistence())
                 {
                     this.ContainerPage?.DisplayAlert(
                         UI.Settings.UiResource.DisplayMessage.AlertWarningTitle,
                         UI.Settings.UiResource.DisplayMessage.LoginAreYouSureToDeleteLogs,
                         UI.Settings.UiResource.DisplayMessage.AlertYesText,
                         UI.Settings.UiResource.DisplayMessage.AlertNoText,
                         async () =>
                             {
                                 await messegner.ResetLogs();
                             });
                 }
                 else
                 {
                     this.ContainerPage?.DisplayAlert(
                         UI.Settings.UiResource.DisplayMessage.AlertInfoTitle,
                         UI.Settings.UiResource.DisplayMessage.LoginThereIsNoLogFileToReset,
                         UI.Settings.UiResource.DisplayMessage.AlertOkText);
                 }
             }
             catch (Exception exception)
             {
                 // The log message names the method, so this failure can be told apart from one in
                 // the send handler.
                 Framework.Logging.LogWrapper.LogException(exception, "unable to reset logs, Method: ResetLogsTapped");
                 this.ContainerPage?.DisplayAlert(
                     UI.Settings.UiResource.DisplayMessage.AlertWarningTitle,
                     UI.Settings.UiResource.DisplayMessage.LoginSendEmailWithLogArchive,
                     null,
                     UI.Settings.UiResource.DisplayMessage.AlertCancelText,
                     null,
                     null);
             }
        }
    }
}
