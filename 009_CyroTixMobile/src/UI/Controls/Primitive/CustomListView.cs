/*
 * ListView subclass with two-way bindable colours for activated and pressed items and a bindable
 * selected item of its own. It also has five gesture events, each raised through a matching public
 * On* method. The class itself never calls those methods, so an event fires only when other code
 * invokes its method; with no subscribers, nothing happens.
 */
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    public class CustomListView : ListView
    {
        public static readonly BindableProperty ActivatedItemHighlightColorProperty =
            BindableProperty.Create(nameof(ActivatedItemHighlightColor), typeof(Color), typeof(ListView),
                Color.Transparent, BindingMode.TwoWay);

        public static readonly BindableProperty PressedBackgroundColorProperty =
            BindableProperty.Create(nameof(PressedBackgroundColor), typeof(Color), typeof(ListView),
                Color.FromHex("#99C9EF"), BindingMode.TwoWay);

        /// <summary>
        /// Separate from ListView.SelectedItem; this class does nothing to keep the two in step.
        /// </summary>
        public static readonly BindableProperty ListSelectedItemProperty =
            BindableProperty.Create(nameof(ListSelectedItem), typeof(object), typeof(ListView), null,
                BindingMode.TwoWay);

        public Color ActivatedItemHighlightColor
        {
            get => (Color) GetValue(ActivatedItemHighlightColorProperty);
            set => SetValue(ActivatedItemHighlightColorProperty, value);
        }

        public Color PressedBackgroundColor
        {
            get => (Color) GetValue(PressedBackgroundColorProperty);
            set => SetValue(PressedBackgroundColorProperty, value);
        }

        public object ListSelectedItem
        {
            get => GetValue(ListSelectedItemProperty);
            set => SetValue(ListSelectedItemProperty, value);
        }
        #region Gestures

        public event EventHandler<TappedEventArgs> LongPressed;

        public event EventHandler<TappedEventArgs> Pinched;

        public event EventHandler<TappedEventArgs> Panned;

        public event EventHandler<TappedEventArgs> Swipped;

        public event EventHandler<TappedEventArgs> Rotated;

        /// <summary>
        /// Passes the caller's sender through unchanged, so handlers receive the original sender
        /// rather than this list view.
        /// </summary>
        public void OnLongPress(object sender, TappedEventArgs args)
        {
            LongPressed?.Invoke(sender, args);
        }

        public void OnPinch(object sender, TappedEventArgs args)
        {
            Pinched?.Invoke(sender, args);
        }

        public void OnPan(object sender, TappedEventArgs args)
        {
            Panned?.Invoke(sender, args);
        }

        public void OnSwipe(object sender, TappedEventArgs args)
        {
            Swipped?.Invoke(sender, args);
        }

        public void OnRotate(object sender, TappedEventArgs args)
        {
            Rotated?.Invoke(sender, args);
        }

        #endregion
    }
}
