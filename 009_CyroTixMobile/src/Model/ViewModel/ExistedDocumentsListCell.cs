/*
 * Holds one row of a list of existing documents as a Xamarin.Forms bindable object. Each of its
 * five values is registered as a bindable property with a one-way default mode, so bound views
 * follow changes made through the setters. Until something is assigned, a row reads as Guid.Empty
 * for DocumentGuId, empty strings for the three text values and white for BackgroundColor.
 */
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.Model.ViewModel
{
    // ========================================================================
    public class ExistedDocumentsListCell : BindableObject
    {
        // --------------------------------------------------------------------
        public static readonly BindableProperty DocumentGuIdProperty = BindableProperty.Create(
            "DocumentGuId", typeof( Guid ), typeof( ExistedDocumentsListCell ),
            Guid.Empty, BindingMode.OneWay );
        /// <summary>
        /// GetValue returns the registered default until a value is set, so this reads as
        /// Guid.Empty for a new row.
        /// </summary>
        public Guid DocumentGuId
        {
            // The cast cannot fail because the property was registered with type Guid.
            get => ( Guid ) GetValue( DocumentGuIdProperty );
            // Going through SetValue rather than a backing field is what lets bound views pick up
            // the new value.
            set => SetValue( DocumentGuIdProperty, value );
        }

        // --------------------------------------------------------------------
        public static readonly BindableProperty DocumentIdProperty = BindableProperty.Create(
            "DocumentId", typeof( string ), typeof( ExistedDocumentsListCell ),
            "", BindingMode.OneWay );
        /// <summary>
        /// Defaults to an empty string rather than null, so bound text shows nothing before a value
        /// is set.
        /// </summary>
        public string DocumentId
        {
            get => ( string ) GetValue( DocumentIdProperty );
            set => SetValue( DocumentIdProperty, value );
        }

        // --------------------------------------------------------------------
        public static readonly BindableProperty FileNameProperty = BindableProperty.Create(
            "FileName", typeof( string ), typeof( ExistedDocumentsListCell ),
            "", BindingMode.OneWay );
        /// <summary>
        /// Like DocumentId, this starts as an empty string until set.
        /// </summary>
        public string FileName
        {
            get => ( string ) GetValue( FileNameProperty );
            set => SetValue( FileNameProperty, value );
        }

        // --------------------------------------------------------------------
        public static readonly BindableProperty FilePathProperty = BindableProperty.Create(
            "FilePath", typeof( string ), typeof( ExistedDocumentsListCell ),
            "", BindingMode.OneWay );
        /// <summary>
        /// Kept separate from FileName and also starts empty, so one can be set without the other.
        /// </summary>
        public string FilePath
        {
            get => ( string ) GetValue( FilePathProperty );
            set => SetValue( FilePathProperty, value );
        }

        // --------------------------------------------------------------------
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(
            "BackgroundColor", typeof( Color ), typeof( ExistedDocumentsListCell ),
            Color.White, BindingMode.OneWay );
        /// <summary>
        /// Being bindable, a new colour set here reaches bound views; white is the starting value.
        /// </summary>
        public Color BackgroundColor
        {
            get => ( Color ) GetValue( BackgroundColorProperty );
            set => SetValue( BackgroundColorProperty, value );
        }

        // --------------------------------------------------------------------
        public ExistedDocumentsListCell() { }
    }
}
