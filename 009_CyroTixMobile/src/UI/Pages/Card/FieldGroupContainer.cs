using CyroTix.Mobile.UI.Controls.DataList;
using CyroTix.Mobile.UI.Controls.DropDown;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    /// <summary>
    /// Группа полей. состоит из DropDownFrame: header - содержит имя группы, body - коллдекция Labels с полями.
    /// </summary>
    public class FieldGroupContainer : DropDownFrame
    {
        /// <summary>
        /// Создает группу полей.
        /// </summary>
        /// <param name="title">Имя группы</param>
        /// <param name="header">Заголовок</param>
        public FieldGroupContainer(string title, DropDownFrameHeader header) : base(header)
        {
            // Both constructors end here, so every group starts un-highlighted with the edit-mode
            // title color, whatever header was passed in.
            Title = title;
            Margin = new Thickness(0);
            Padding = new Thickness(0);
            CornerRadius = 0;
            BackgroundColor = Color.White;
            LowLight();
        }

        /// <summary>
        /// Создает группу полей.
        /// Заголовок по умолчанию. Контролы сворачивания/разворачивания.
        /// </summary>
        /// <param name="title">Имя группы</param>
        public FieldGroupContainer(string title)
            : this(title, new DropDownFrameHeader(new FieldGroupHeaderContent()))
        {
            // Only the default header gets a collapse switch and toggles on tap; a header supplied
            // to the other constructor keeps whatever behavior it already has.
            Header.SetCollapseSwitch();
            Header.HeaderTappedEventHandler = (s, e) => Header.Toggle();
        }

        /// <summary>
        /// Устанавливает цвет заголовка в зависимости от доступности на редактирование полей карточки.
        /// </summary>
        public bool IsFieldsUpdatingBlocked
        {
            // Write-only. Later calls to Highlight or LowLight overwrite this color, so set it
            // again after changing the highlight if read-only mode must stay visible.
            set =>
                Header.Content.TitleLabel.TextColor = value
                    ? UiConst.ReadOnlyModeGroupTitleColor
                    : UiConst.EditModeGroupTitleColor;
        }

        /// <summary>
        /// Изменяет цвет текста заголовка в зависимости от <paramref name="isHighlighted" />
        /// </summary>
        /// <param name="isHighlighted">Выделен ли заголовок</param>
        private void UpdateTextColor(bool isHighlighted) =>
            Header.Content.TitleLabel.TextColor = isHighlighted
                ? UiConst.ListViewCardSelectedTextColor
                : UiConst.EditModeGroupTitleColor;

        /// <summary>
        /// Изменяет цвет заднего фона заголовка в зависимости от <paramref name="isHighlighted" />
        /// </summary>
        /// <param name="isHighlighted">Выделен ли заголовок</param>
        private void UpdateBackgroundColor(bool isHighlighted) =>
            Header.BackgroundColor = isHighlighted
                ? UiConst.ListViewCardSelectedColor
                : UiConst.GroupHeaderBackgroundColor;

        /// <summary>
        /// Убирает подсвеку группы
        /// </summary>
        public void LowLight()
        {
            // LowLight restores the edit-mode title color, not the read-only one.
            UpdateTextColor(false);
            UpdateBackgroundColor(false);
        }

        /// <summary>
        /// Подсвечивает группу
        /// </summary>
        public void Highlight()
        {
            UpdateTextColor(true);
            UpdateBackgroundColor(true);
        }

        /// <summary>
        /// Обновляет данные группы (колонки + раскрывающаяся часть).
        /// </summary>
        /// <param name="listDataItem">Данные, из которых берутся обновленные данные группы.</param>
        protected void UpdateData(ListDataItem listDataItem)
        {
            // int.MaxValue is passed as the length limit, so the header text is not cut short
            // here.
            var newTitle = DataListHelper.GetHeaderText(listDataItem.DataListColumns, false, int.MaxValue);
            // If no header text is built, the first column's value is used. This needs at least
            // one column, otherwise indexing throws.
            Title = string.IsNullOrEmpty(newTitle) ? listDataItem.DataListColumns[0].Value : newTitle;
            // Refreshing the data always clears any highlight.
            LowLight();
        }
    }
}
