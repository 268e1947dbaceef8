/*
 * Wraps a trans record as a card search result: the first three fields of its table's mobile view
 * become strings, and Contains filters the record by a search term against them.
 */
using System;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Mobile.Model.ViewModel
{
    public class CardTransSearchResultViewModel : TransModel
    {
        /// <summary>
        /// Filled on first access to MobileView, so each instance looks up its view definition only
        /// once.
        /// </summary>
        private MobileView _mobileview;

        public CardTransSearchResultViewModel( StateTableTransReader rec, int position ) : base( rec, position ) {}
        
        public string Field0 => Value<object>( ( (MobileField)MobileView.Fields[0] ).Field )?.ToString();

        public string Field1 => Value<object>( ( (MobileField)MobileView.Fields[1] ).Field )?.ToString();

        public string Field2 => Value<object>( ( (MobileField)MobileView.Fields[2] ).Field )?.ToString();

        public MobileView MobileView => _mobileview ?? ( _mobileview = DefUtils.DefView( TableNo ).MobileView );

        public bool Contains( string term )
        {
            // A null or empty term matches every record, so an unfiltered search lists all rows.
            if( String.IsNullOrEmpty( term ) ) return true;
            var checkA = term.ToLower();
            return Field0?.ToLower().Contains( checkA ) == true || Field1?.ToLower().Contains( checkA ) == true || Field2?.ToLower().Contains( checkA ) == true;
        }
    }
}
