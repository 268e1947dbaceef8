/*
 * Card search wrapper for a UTrans record that mirrors the trans variant: the first three fields
 * of the record's table mobile view become strings, and Contains filters on them.
 */
using System;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Mobile.Model.ViewModel
{
    public class CardUTransSearchResultViewModel : UTransModel
    {
        private MobileView _mobileview;

        /// <summary>
        /// The null is cast to ChangeRangeAdapter so the call binds to the base constructor
        /// overload that takes that type.
        /// </summary>
        public CardUTransSearchResultViewModel( StateTableUTransReader rec ) : base( rec, (ChangeRangeAdapter)null ) {}
        
        public string Field0 => Value<object>( ( (MobileField)MobileView.Fields[0] ).Field )?.ToString();

        public string Field1 => Value<object>( ( (MobileField)MobileView.Fields[1] ).Field )?.ToString();

        public string Field2 => Value<object>( ( (MobileField)MobileView.Fields[2] ).Field )?.ToString();

        public MobileView MobileView => _mobileview ?? ( _mobileview = DefUtils.DefView( TableNo ).MobileView );

        public bool Contains( string term )
        {
            if( String.IsNullOrEmpty( term ) ) return true;
            var checkA = term.ToLower();
            // Case-insensitive substring test on each of the three fields, where a null field
            // value counts as no match; for example, the term "AB" becomes "ab" and matches a
            // Field1 of "xAby".
            return Field0?.ToLower().Contains( checkA ) == true || Field1?.ToLower().Contains( checkA ) == true || Field2?.ToLower().Contains( checkA ) == true;
        }
    }
}
