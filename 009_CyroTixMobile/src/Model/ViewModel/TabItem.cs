/*
 * Describes one tab entry. Title and IconSource are bindable properties, so bound views follow
 * changes to them. TargetContentViewType, FontSize and FontFamily are plain properties, which give
 * no change notice after binding; unless assigned, FontSize stays 0 and FontFamily stays null.
 */
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.Model.ViewModel
{
    // ========================================================================
    public class TabItem : BindableObject
    {
        // --------------------------------------------------------------------
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            "Title", typeof( string ), typeof( TabItem ), "", BindingMode.OneWay );
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string Title
        {
            get => ( string ) GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }

        // --------------------------------------------------------------------
        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(
            "IconSource", typeof( ImageSource ), typeof( TabItem ),
            null, BindingMode.OneWay );
        /// <summary>
        /// Registered with a null default, so a tab has no icon until one is set.
        /// </summary>
        public ImageSource IconSource
        {
            // Returns null until an image source is assigned.
            get => ( ImageSource ) GetValue( IconSourceProperty );
            set => SetValue( IconSourceProperty, value );
        }

        // --------------------------------------------------------------------
        public Type TargetContentViewType { get; set; }

        // --------------------------------------------------------------------
        public double FontSize { get; set; }

        // --------------------------------------------------------------------
        public string FontFamily { get; set; }
    }
}
