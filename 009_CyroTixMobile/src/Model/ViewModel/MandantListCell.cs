/*
 * Holds one entry of a mandant list. Two cells compare equal when their MandantId strings match,
 * and the hash code comes from the same id (0 when it is null), so hashed collections treat cells
 * with one id as one item. Only BackgroundColor is a bindable property; MandantId and MandantName
 * are plain properties that raise no change notice.
 */
using Xamarin.Forms;

namespace CyroTix.Mobile.Model.ViewModel
{
    // ========================================================================
    public class MandantListCell : BindableObject
    {
        // --------------------------------------------------------------------
        public string MandantId { get; set; }

        // --------------------------------------------------------------------
        public string MandantName { get; set; }

        // --------------------------------------------------------------------
        public override bool Equals( object obj ) =>
            ( obj as MandantListCell )?.MandantId == MandantId;

        // --------------------------------------------------------------------
        public override int GetHashCode() => MandantId?.GetHashCode() ?? 0;

        // --------------------------------------------------------------------
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(
            "BackgroundColor", typeof( Color ), typeof( MandantListCell ),
            Color.White, BindingMode.OneWay );
        /// <summary>
        /// The only value here that bound views follow after a change, with white as its starting
        /// value.
        /// </summary>
        public Color BackgroundColor
        {
            // GetValue falls back to white until a colour is set.
            get => ( Color ) GetValue( BackgroundColorProperty );
            set => SetValue( BackgroundColorProperty, value );
        }

        // --------------------------------------------------------------------
        public MandantListCell() { }
    }
}
