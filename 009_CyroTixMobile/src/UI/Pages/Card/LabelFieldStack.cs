/*
 * Stacks a field's label view above its value view in one vertical column that fills the space it
 * is given. Margins and a negative spacing set where it sits and how close the two are.
 */
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
    /// <summary>
    /// Вертикальный стек, содержащий метку и значение соответствующего реквизита.
    /// </summary>
    public class LabelFieldStack : StackLayout
    {
        /// <summary>
        /// Создает вертикальный стек.
        /// </summary>
        /// <param name="label">Метка.</param>
        /// <param name="controlView">Значение.</param>
        public LabelFieldStack(View label, View controlView)
        {
            Orientation = StackOrientation.Vertical;
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Fill;
            Padding = new Thickness(0);
            var entrySideMargin = MarginHelper.GetEntrySideMargin();
            // Thickness here is left, top, right, bottom. Left and top use the entry side margin,
            // right uses FieldVerticalSpacing and bottom is 0, so the gap between stacked fields
            // comes from each stack's top margin.
            Margin = new Thickness(
                        entrySideMargin,
                        entrySideMargin,
                        UiConst.FieldVerticalSpacing,
                        0);
            // A spacing of -4 overlaps the two children's bounds by 4 units, which pulls the value
            // up toward its label.
            Spacing = -4;
            // The order of the two Add calls puts the label above the value.
            Children.Add(label);
            Children.Add(controlView);
        }
    }
}
