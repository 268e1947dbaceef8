/*
 * A tappable image toggle. Both images sit in the same grid cell, and each binds its source to
 * CheckedImage or UnCheckedImage. Each binds its visibility to IsChecked: directly for the checked
 * image, and through InverseBooleanConverter for the unchecked one. A tap flips IsChecked, and the
 * bindings update which image shows.
 */
using CyroTix.Mobile.Helper.Converters;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls
{
    public class ToggleButton : Grid
    {
        private readonly Image _checkedImage;

        private readonly Image _uncheckedImage;

        public ToggleButton()
        {
            BackgroundColor = Color.Transparent;
            _checkedImage = new Image();
            // Every binding names this control as its source, so the images follow the toggle's
            // properties whatever BindingContext the toggle inherits.
            _checkedImage.SetBinding(Image.SourceProperty, new Binding("CheckedImage", source: this));
            _checkedImage.SetBinding(Image.IsVisibleProperty, new Binding("IsChecked", source: this));
            // Children.Add without a row or column puts each image in cell (0,0), so they overlap.
            Children.Add(_checkedImage);

            _uncheckedImage = new Image();
            _uncheckedImage.SetBinding(Image.SourceProperty, new Binding("UnCheckedImage", source: this));
            _uncheckedImage.SetBinding(Image.IsVisibleProperty, new Binding("IsChecked", source: this, converter: new InverseBooleanConverter()));
            Children.Add(_uncheckedImage);

            // The command only flips IsChecked. With the two-way default, the new value also flows
            // back to any bound source.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => IsChecked = !IsChecked)
            });
        }

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked),
            typeof(bool),
            typeof(ToggleButton),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public static readonly BindableProperty CheckedImageProperty = BindableProperty.Create(
            nameof(CheckedImage),
            typeof(ImageSource),
            typeof(ToggleButton),
            defaultBindingMode: BindingMode.TwoWay);

        public ImageSource CheckedImage
        {
            get => (ImageSource)GetValue(CheckedImageProperty);
            set => SetValue(CheckedImageProperty, value);
        }

        public static readonly BindableProperty UnCheckedImageProperty = BindableProperty.Create(
            nameof(UnCheckedImage),
            typeof(ImageSource),
            typeof(ToggleButton),
            defaultBindingMode: BindingMode.TwoWay);

        public ImageSource UnCheckedImage
        {
            get => (ImageSource)GetValue(UnCheckedImageProperty);
            set => SetValue(UnCheckedImageProperty, value);
        }

    }
}
