/*
 * A tappable tab header bound to a CompactTabGroupViewModel. Each tap flips IsChecked and raises
 * StateChanged with the view model and the new state. BindingContext is the control itself, so its
 * markup binds to the control's own properties.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Pages.Card.Model;

namespace CyroTix.Mobile.UI.Controls
{
    public partial class TabGroup : ContentView
    {
        public CompactTabGroupViewModel CompactTabGroupViewModel { get; set; }

        public TabGroup(CompactTabGroupViewModel compactTabGroupViewModel)
        {
            InitializeComponent();

            CompactTabGroupViewModel = compactTabGroupViewModel;

            BindingContext = this;
        }

        /// <summary>
        /// IsChecked binds two-way by default, so a tap also flows back to a bound source.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked), 
            typeof(bool), 
            typeof(TabGroup),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay
        );

        public bool IsChecked
        {
            get => (bool) GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            IsChecked = !IsChecked;
            // The first event argument is the view model, not the control, so handlers receive the
            // tab's data directly.
            StateChanged?.Invoke(CompactTabGroupViewModel, IsChecked);
        }

        public event Action<CompactTabGroupViewModel, bool> StateChanged;
    }
}
