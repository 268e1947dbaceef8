/*
 * Builds the header content for a field group. The header gets a fixed height of 50, and its title
 * label gets the group font size, the field font family, a left inset and the edit-mode title
 * color.
 */
using CyroTix.Mobile.UI.Controls.DropDown;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    /// <summary>
    /// Заголовок группы полей
    /// </summary>
    public class FieldGroupHeaderContent : DropDownHeaderContent
    {
        /// <summary>
        /// Создает заголовок группы полей.
        /// </summary>
        protected internal FieldGroupHeaderContent()
        {
            HeightRequest = 50;
            TitleLabel.FontSize = UiConst.GroupHeaderFontSize;
            TitleLabel.FontFamily = UiConst.FieldsFontFamily;
            // Only the left side is inset, by the same entry side margin that LabelFieldStack
            // uses, so the group title lines up with the fields under it.
            TitleLabel.Margin = new Thickness(MarginHelper.GetEntrySideMargin(), 0, 0, 0);
            TitleLabel.TextColor = UiConst.EditModeGroupTitleColor;
        }
    }
}
