/*
 * Bindable row object for one card search result, whose id, name and details take part in
 * Xamarin.Forms bindings while the table number and unique id are plain properties. The
 * constructor writes every value through the property setters, so bound views see them at once.
 */
using System;

using Xamarin.Forms;

namespace CyroTix.Mobile.Model.ViewModel {
    public class CardSearchResultCell : BindableObject {

        public CardSearchResultCell(Guid guid, string name, int tblNo, string details = null, string cardId = null) {
            this.UniqueId    = guid;
            this.CardId      = cardId;
            this.CardName    = name;
            this.CardDetails = details;
            this.TblNo       = tblNo;
        }

        /// <summary>
        /// The empty-string defaults hold only until the constructor runs; passing null for details
        /// or cardId stores null, not an empty string.
        /// </summary>
        public static readonly BindableProperty CardIdProperty      = BindableProperty.Create("CardId", typeof(string), typeof(CardSearchResultCell), "",      BindingMode.OneWay);
        public static readonly BindableProperty CardNameProperty    = BindableProperty.Create("CardName", typeof(string), typeof(CardSearchResultCell), "",    BindingMode.OneWay);
        public static readonly BindableProperty CardDetailsProperty = BindableProperty.Create("CardDetails", typeof(string), typeof(CardSearchResultCell), "", BindingMode.OneWay);

        /// <summary>
        /// Plain auto-properties: changing TblNo or UniqueId after construction raises no property
        /// change, so bound views would not refresh.
        /// </summary>
        public int TblNo { get; set; }

        public Guid UniqueId { get; set; }

        public string CardId {
            get => (string) this.GetValue(CardIdProperty);
            set => this.SetValue(CardIdProperty, value);
        }

        public string CardName {
            get => (string) this.GetValue(CardNameProperty);
            set => this.SetValue(CardNameProperty, value);
        }


        public string CardDetails {
            get => (string) this.GetValue(CardDetailsProperty);
            set => this.SetValue(CardDetailsProperty, value);
        }
    }
}
