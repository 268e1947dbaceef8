/*
 * Gathers the mobile UI's shared look. MarginHelper turns a width factor into a side margin based
 * on the current main page. UiConst holds delays, sizes, fonts, colors, embedded thumbnail images
 * and a small factory for a delete icon. Most values are constants or static readonly fields fixed
 * when the class is first used. Platform-dependent values go through Device.OnPlatform, and
 * LoadingBeforeToDisplayTimeout reads application settings. Fields declared without readonly can
 * be reassigned at runtime, and every later reader sees the new value.
 */
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.Extensions;
using Xamarin.Forms;
using Device = CyroTix.Mobile.Helper.Extensions.Device;

namespace CyroTix.Mobile.UI.Settings
{
    public static class MarginHelper
    {
        // keep this up to date with UiConst.FieldDistanceFromScreenEdgeFactorToScreenWidth
        public static double GetEntrySideMargin()
        {
            // Scales the current main page's width, so Application.Current.MainPage must exist and
            // already have a real width; for example, a width of 400 gives 400 * 0.03 = 12 on each
            // side.
            return Application.Current.MainPage.Width * UiConst.FieldDistanceFromScreenEdgeFactorToScreenWidth;
        }
    }
    public static class UiConst
    {
        public static readonly Color ImagePressColor = Color.FromHex("#69c7f6");
        public const int ImagePressDelay = 100;
        public const int LabelPressDelay = 50;

        /// <summary>
        /// Being expression-bodied, this property repeats the settings lookup on every read. It
        /// reads one value from each of the keys ending in Ios, Android and WinPhone, with
        /// fallbacks of 1, 1 and 0, and Device.OnPlatform chooses among them.
        /// </summary>
        public static int LoadingBeforeToDisplayTimeout => Device.OnPlatform(ApplicationSettings.GetIntValueByKey("LoadingBeforeToDisplayTimeoutIos", 1),
                                                            ApplicationSettings.GetIntValueByKey("LoadingBeforeToDisplayTimeoutAndroid", 1),
                                                            ApplicationSettings.GetIntValueByKey("LoadingBeforeToDisplayTimeoutWinPhone", 0));

        //Both messageDelay and overlayDelay shuldnt be longer than 29.9 secs since xamarin framework is forcing is to close at 30 secs.
        public const int MessageDelay = 3000;
        /// <summary>
        /// Read against the limit in the comment above as milliseconds, 5000 is 5 seconds, and 1500
        /// for the overlay on the next line is 1.5 seconds, both well under the ceiling.
        /// </summary>
        public const int DeleteMessageDelay = 5000;
        public const int OverlayDelay = 1500;
        public const int NavPageOverlayFontSize = 18;
        public const int NavPageOverlayIndicatorHeight = 50;
        public const int NavPageTitleFontSize = 36;
        public const int MasterDetailHeaderHeight = 50;
        public const int MasterDetailMasterMenuRowHeight = 40;
        public const int MasterDetailMasterMenuFontSize = 16;

        public const int MasterDetailUTransMenuRowHeight = 40;
        public const int MasterDetailUTransMenuFontSize = 16;
        public const int AlertViewHeight = 60;
        public const int UiFieldHeight = 45;

        // font amd record field sizes
        public static int MasterDetailHeaderLabelFontSize = Device.OnPlatform(16, 16, 20);
        public const int RecordFieldFontSize = 16;
        /// <summary>
        /// Same platform split as above but readonly, so it is fixed once the class initializes.
        /// </summary>
        public static readonly int UiFieldIconButtonHeight = Device.OnPlatform(30, 28, 30);
        public static int RecordFieldControlHeight = 30;

        // fonts
        public const string MasterDetailMenuFontFamily = "Helvetica";
        public const string LabelFontFamily = "Proxima Nova";

        // colors
        public static readonly Color FieldReadOnlyModeTextColor = Color.FromHex("#484848");
        public static readonly Color FieldReadonlyTextColor = Color.FromHex("#AFAFAF");
        public static readonly Color FooterBackgroundColor = Color.FromHex("#484848");
        public static readonly Color FieldEditableColor = Color.Transparent;
        public static readonly Color FieldReadonlyColor = Color.FromHex("#EBEBEB");
        public static readonly Color VersionNumberNewValueFieldBackgroundColor = Color.White;
        public static readonly Color InvalidFieldBorderColor = Color.Red;
        public static readonly Color FieldValidationTextColor = Color.Red;
        /// <summary>
        /// Nullable so that the middle argument can give no border color at all while the other two
        /// use Gray; the cast on the first argument makes the call produce Color?.
        /// </summary>
        public static readonly Color? ValidFieldBorderColor = Device.OnPlatform((Color?)Color.Gray, null, Color.Gray);
        public static readonly Color FieldTextColor = Color.FromHex("#6C8BB5");
        public static readonly Color ReadOnlyModeGroupTitleColor = Color.FromHex("#598EB8");
        public static readonly Color EditModeGroupTitleColor = Color.FromHex("#4C4C4C");
        public static readonly Color GroupHeaderBackgroundColor = Color.White;
        /// <summary>
        /// Like the other fields here without readonly, any code may reassign this color at
        /// runtime, unlike the readonly and const members.
        /// </summary>
        public static Color GroupGapColor = Color.FromHex("#EEEEEE"); 
        public static Color GroupFrameColor = Color.FromHex("#E6E6E6");
        public static readonly Color ReadOnlyModeFieldsSeparationLineColor = Color.FromHex("#E6E6E6");
        public static readonly Color DisabledModeFieldsSeparationLineColor = Color.FromHex("#AFAFAF");
        public static readonly Color EditModeFieldsSeparationLineColor = Color.FromHex("#8CA5C5");
        public static readonly Color CardDetailEntryFieldStackColor = Color.FromHex("#FAFAFA");
        public static readonly Color ErrorLineColor = Color.Red;
        public static readonly Color ErrorTextColor = Color.Red;
        public static readonly Color WarningLineColor = Color.FromHex("#fdc608");
        public static readonly Color WarningTextColor = Color.FromHex("#fdc608");
        public static readonly Color FieldLabelTextColor = Color.FromHex("#AFAFAF");
        public static Color LabelColor = Color.FromHex("#67615d");
        public static Color PickerTextColor = Color.FromHex("#005092");
        public static Color ContentContainerColor = Color.FromHex("#a5bdc9");
        public static Color SelectedListItemColor = Color.FromHex("#99C9EF");
        public static Color SearchHeaderBackgroundColor = Color.FromHex("#C2C2C2");

        //search page list view
        public static Color ListViewCardHeaderColor = Color.FromHex("#EEEEEE"); //light brown/grey 
        public static Color ListViewCardSelectedColor = Color.FromHex("#598eb8");
        public static Color ListViewCardSelectedTextColor = Color.White;

        // Master Detail pages
        public static Color NavigationBarBackgroundColor = Color.FromHex("#005092"); //galaxy blue
        public static Color MasterDetailHeaderBackgroundColor = Color.FromHex("#E3EDF0");  //very light blue like ice
        public static Color MasterDetailHeaderSeparatorBackgroundColor = Color.FromHex("#005092");
        public static Color MasterDetailHeaderUTransLabelClickedBackgroundColor = Color.FromHex("#FFFFFF");
        public static Color MasterDetailHeaderLabelTextColor = Color.FromHex("#6F6F6F"); // medium gray

        // Master Menu
        public static Color MasterMenuSelectedItemTextColor = Color.Black;
        public static Color MasterMenuItemTextColor = Color.FromHex("#555555");  //dark gray
        public static Color MasterMenuBackground = Color.FromHex("#DDDDDD");  //gray
		public static Color MasterMenuSeparatorColor = Color.FromHex("#858585");  //light gray

        // UTrans Menu
        public static Color UtransMenuSelectedItemTextColor = Color.White;
        public static Color UtransMenuItemTextColor = Color.Black;

        // TabbedPage
        public static Color TabbedBackgroundColor = Color.FromHex("#E3EDF0");

        // SearchPage
        public static Color SearchPageListViewBackgroundColor = Color.White;

        // Home page
        public static Color HomeBackgroundColor = Color.FromHex("#E3EDF0");   //very light blue like ice
        public static Color HomeBarBackgroundColor = Color.FromHex("#005092");	// Galaxy Blue
        public static Color HomeBarTextColor = Color.White;
        public static Color HomeSelectedBarTextColor = Color.White;

        // Login page
        public static Color LoginBackgroundColor = Color.FromHex("#FAFAFA");
        public static Color LoginBarBackgroundColor = Color.FromHex("#005092"); // Galaxy Blue
        public static Color LoginBarTextColor = Color.White;
        public static Color LoginSelectedBarTextColor = Color.White;


        public static Color SeparatedGroupTextSelectedColor = Color.White;

        /// <summary>
        /// Static readonly fields initialize in declaration order when UiConst is first used, so
        /// these resource loads run then. Each name must match an embedded resource in the assembly
        /// that contains UiConst.
        /// </summary>
        public static readonly ImageSource TxtThumbnail = LoadMobileResourceImage("CyroTix.Mobile.Resources.thumbnails.txt_thumbnail.png");
        public static readonly ImageSource WordThumbnail = LoadMobileResourceImage("CyroTix.Mobile.Resources.thumbnails.word_thumbnail.png");
        public static readonly ImageSource ExcellThumbnail = LoadMobileResourceImage("CyroTix.Mobile.Resources.thumbnails.excell_thumbnail.png");
        public static readonly ImageSource PowerpointThumbnail = LoadMobileResourceImage("CyroTix.Mobile.Resources.thumbnails.powerpoint_thumbnail.png");
        public static readonly ImageSource VideoThumbnail = LoadMobileResourceImage("CyroTix.Mobile.Resources.thumbnails.video_thumbnail.png");
        public static readonly ImageSource DefaultThumbnail = LoadMobileResourceImage("CyroTix.Mobile.Resources.thumbnails.default_thumbnail.png");

        /// <summary>
        /// Declared static readonly rather than const, so their values are set when UiConst
        /// initializes instead of being compiled into the code that uses them.
        /// </summary>
        public static readonly double FieldLabelFontSize = 12;
        public static readonly double FieldTextFontSize = 18;
        public static readonly double FieldErrorFontSize = 12;
        public static readonly double GroupHeaderFontSize = 20;
        public static readonly double SearchViewHeaderTextSize = 14;
        public static readonly Thickness TextMargin = new Thickness(0, 3, 0, 3);
        public static readonly double FieldsSeparationLineHeight = 1;
        public static readonly string FieldsFontFamily = "Helvetica";
        /// <summary>
        /// Together with the side-margin factor, 0.94 + 2 * 0.03 = 1.0, so a field plus its two
        /// margins spans the full screen width; changing one factor without the other breaks that
        /// sum.
        /// </summary>
        public static readonly double FieldWidthFactorToScreenWidth = 0.94;
        // keep this up to date with MarginHelper.GetEntrySideMargin()
        public static readonly double FieldDistanceFromScreenEdgeFactorToScreenWidth = 0.03;
        public static readonly double FieldVerticalSpacing = 20;
        public static readonly double FieldGroupBottomPadding = 8;
        public static readonly double CardVerticalMargin = 20;

        /// <summary>
        /// Builds a new Label on every call because a Xamarin.Forms view can have only one parent,
        /// so a shared instance could not sit in several layouts at once. The bottom margin of 12
        /// raises the centered glyph within its slot.
        /// </summary>
        public static Label CreateDeleteIcon()
        {
            return new Label
            {
                Text = "×",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 12),
                TextColor = Color.FromHex("#c2c2c2"),
                FontSize = 28
            };
        }

        /// <summary>
        /// Passing typeof(UiConst) makes FromResource look the dotted resource name up in the
        /// assembly that defines UiConst.
        /// </summary>
        public static ImageSource LoadMobileResourceImage(string url)
        {
            return ImageSource.FromResource(url, typeof(UiConst));
        }
    }
}
