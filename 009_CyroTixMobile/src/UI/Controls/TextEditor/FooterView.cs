/*
 * Lays out footer navigation items side by side in a relative layout that fills the view.
 * Assigning NavItems copies the list and adds each item with constraints. The first item is offset
 * from the left edge by a spacing value, and each later item is placed after its predecessor,
 * aligned to that item's Y. The vertical offset is computed once from HeightRequest when the items
 * are assigned, so HeightRequest must be set first.
 */
using System.Collections.Generic;
using CyroTix.Mobile.Interface.UI;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.TextEditor
{
    public class FooterView : ContentView, INavFooter<StackLayout>
    {
        List<StackLayout> _items;

        public FooterView()
        {
            NavFooter = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Content = NavFooter;
        }

        private RelativeLayout NavFooter;

        public List<StackLayout> NavItems
        {
            get => _items;
            set
            {
                // The incoming list is copied, so later changes to it have no effect, and null is
                // treated as an empty list.
                _items = new List<StackLayout>();
                if (value != null)
                    _items.AddRange(value);

                var numberOfItems = _items.Count;
                if (numberOfItems == 0)
                    return;

                var previousItem = _items[0];
                for (int i = 0; i < _items.Count; i++)
                {
                    var item = _items[i];
                    var itemHeight = item.HeightRequest;
                    // An item without a positive WidthRequest is treated as square and uses its
                    // height as its width.
                    var itemWidth = item.WidthRequest > 0 ? item.WidthRequest : itemHeight;

                    // The spacing is (parent width - count × item height) / count - right padding,
                    // using the current item's height. For the save footer's single item, 52 high,
                    // in a 360-wide footer with right padding 5: x = (360 - 52) / 1 - 5 = 303 and
                    // y = (60 - 52) / 2 = 4. Each later item starts at the previous item's right
                    // edge plus the same spacing.
                    if (i == 0)
                        NavFooter.Children.Add(item,
                            Constraint.RelativeToParent(parent =>
                                (parent.Width - numberOfItems * itemHeight) / numberOfItems - Padding.Right),
                            Constraint.Constant((HeightRequest - item.HeightRequest) / 2),
                            Constraint.Constant(itemWidth), Constraint.Constant(itemHeight));
                    else
                        NavFooter.Children.Add(item,
                            Constraint.RelativeToView(previousItem, (parent, sibling) =>
                                sibling.X + sibling.Width +
                                (parent.Width - numberOfItems * itemHeight) / numberOfItems - Padding.Right),
                            Constraint.RelativeToView(previousItem, (parent, sibling) => sibling.Y),
                            Constraint.Constant(itemWidth), Constraint.Constant(itemHeight));

                    previousItem = item;
                }
            }
        }

        Color INavFooter<StackLayout>.BackgroundColor
        {
            get => BackgroundColor;
            set => BackgroundColor = value;
        }
    }
}
