/*
 * Opens a search page over the catalog table that one field of a given record points to. The
 * constructor looks up that field's definition and checks it. It then hands BuildPage a factory
 * for a CardCatalogSearchView and titles the page with the catalog table's name. View casts the
 * built content back to that view type.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View;
using CyroTix.MultiLang;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Pages.Card.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Serialization;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Search
{
    public class CardCatalogSearchPage : NavPage, ICardSubPage
    {
        public CardCatalogSearchPage(NavPage previousPage, IRecord sourceRecord, int catalogFieldOnSourceRecord)
        {
            // These checks must run before BuildPage, because the view's base constructor calls
            // Field(...).Catalog.TableNo without any null checks. A missing field or a non-catalog
            // field therefore fails here with an ArgumentException.
            var sourceField = DefUtils.Field(sourceRecord.Key.DefDbTableNo, catalogFieldOnSourceRecord);
            if (sourceField == null) throw new ArgumentException("cannot find field: "+ catalogFieldOnSourceRecord + " on table: "+sourceRecord.Key.DefDbTableNo);
            if (sourceField.Catalog == null) throw new ArgumentException("cannot find field: " + catalogFieldOnSourceRecord + " on table: " + sourceRecord.Key.DefDbTableNo + " is not a catalog");

            BuildPage(previousPage, () => new CardCatalogSearchView(sourceRecord, catalogFieldOnSourceRecord, this), DefUtils.DefDb(sourceField.Catalog.TableNo).Name);
            
        }

        public CardCatalogSearchView View => ContentView as CardCatalogSearchView;
        /// <summary>
        /// Same literal as CardSearchPage.CardSearchPageName.
        /// </summary>
        public override string PageName => "CardSearch";

        
    }
}
