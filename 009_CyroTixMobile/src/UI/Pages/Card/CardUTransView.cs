/*
 * Runs the card view for a UTransModel record inside a navigation page. The container's search bar
 * is wired so that typing opens a search page, the add button creates a record in the background,
 * and the QR button scans a code and opens either the one matching record or a search page. The
 * menu and footer buttons come from MobileRules, keyed by the model's table numbers. Saving stops
 * with a mandatory-field error until the model reports IsUtransCreated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyroTix.DefLib.Access.View;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls.Navigation;
using CyroTix.Mobile.UI.Pages.Card.Carousel;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.Search;
using CyroTix.Mobile.UI.Pages.Selection;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.Toolkit.Exceptions;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Card
{
  public class CardUTransView : CardViewAdapter
  {
    public CardUTransView(UTransModel utransModel, NavPage containerPage, bool isReadOnlyMode = true) : base(containerPage, utransModel, isReadOnlyMode)
    {
    }

    /// <summary>
    /// The constructor hands utransModel to the base class as the inner model, so this cast matches
    /// what was passed in.
    /// </summary>
    public UTransModel Model => (UTransModel) InnerModel;

    public override void CustomMenu()
    {
      MobileRules.CustomMenu(ContainerPage, null, Model.ObjCatTableNo, Model.TransTableNo);
    }

    protected override void CreateFooterView()
    {
      var page = ContainerPage;
      MobileRules.CustomButtons(page, StaticButtons, page.PageName, Model.ObjCatTableNo, Model.TableNo);
    }

    protected override void SubscribeToSerachBarEvents()
    {
      // This cast assumes the container is a NavPageWithSearchBar and throws InvalidCastException
      // if it is not.
      var searcBar = ((NavPageWithSearchBar) ContainerPage).SearchBarHeader.SearchBar;
      searcBar.AddButtonTapped += OnAddTapped;
      // Exceptions raised inside QrcodeOnTapped are caught there, so the async lambda does not let
      // them escape the event.
      searcBar.QrCodeTapped += async (sender, args) => await QrcodeOnTapped(sender);
      searcBar.TextChanged += SearchBarOnTextChanged;
      if (Model.TransTableNo.HasValue)
      {
        // With no transaction table number, the placeholder keeps its current value.
        searcBar.SearchPlaceholder = DefViewWorld.CreateDefViewWorld().Tables(Model.TransTableNo.Value).Name;
      }
    }

    private async Task QrcodeOnTapped(object qrImage)
    {
      try
      {
        await Helper.UI.AnimationHelper.AnimatePress(qrImage);
        // With no transaction table number there is nothing to search, so the press only animates.
        if (!Model.TransTableNo.HasValue)
        {
          return;
        }

        if (!await PermissionManager.CheckPermission(PermissionType.Camera))
        {
          return;
        }

        QrCodeScanPage qrCodeScanPage = new QrCodeScanPage();

        // A null or empty scan result is ignored and nothing is opened.
        qrCodeScanPage.OnScanResult += (result =>
        {
          var id = result;

          if (string.IsNullOrEmpty(id))
          {
            return;
          }

          ContainerPage.LoadInBackground(() => SearchHelper.UTransSearch(Model),
              LangHelper.T("1853#Suche"),
              searchResult =>
              {
                // Exactly one result containing the scanned id opens that record for editing. Zero
                // matches or two or more open the search page with the id and the full unfiltered
                // list.
                var searchResultFiltered = searchResult.Where(t => t.Contains(id)).ToList();
                if (searchResultFiltered.Count != 1)
                {
                  ShowSearchPage(id, searchResult);
                  return;
                }

                CardUTransPage utransPage = new CardUTransPage(ContainerPage, searchResultFiltered.First(), false);
                Helper.UI.NavigationHelper.ShowPage(ContainerPage, utransPage);
              });

        });


        // Opens the scanner as a modal page without animation; OnScanResult then runs the search.
        await Navigation.PushModalAsync(qrCodeScanPage, false);

      }
      catch (System.Exception e)
      {
        // Any failure in the animation, the permission check or the modal push is logged, and a
        // warning is shown when a container exists.
        LogWrapper.LogException(e, "Method: QrcodeOnTapped");
        var container = ContainerPage;
        if (container == null)
        {
          return;
        }

        Helper.UI.AlertHelper.DisplayAlert(container, UiResource.DisplayMessage.AlertWarningTitle,
            UiResource.DisplayMessage.CardSearchQrCodeSearchFailed,
            noText: UiResource.DisplayMessage.AlertCancelText);
      }
    }

    private void ShowSearchPage(string id, List<CardUTransSearchResultViewModel> searchResultViewModels = null)
    {
      if (!Model.TransTableNo.HasValue)
      {
        return;
      }

      CardUTransSearchPage cardUtransSearchPage = new CardUTransSearchPage(ContainerPage, Model.Key.DefDb().Singular, id, Model, searchResultViewModels);
      // The text is cleared with SetTextWithoutEvent because a normal clear would fire TextChanged
      // and open a second search page.
      Helper.UI.NavigationHelper.ShowPage(ContainerPage, cardUtransSearchPage);
      ((NavPageWithSearchBar) ContainerPage).SearchBarHeader.SearchBar.SetTextWithoutEvent("");
    }

    private void SearchBarOnTextChanged(object sender, TextChangedEventArgs e)
    {
      // Each text change opens the search page with no precomputed results, so the search page
      // gets only the text.
      ShowSearchPage(e.NewTextValue);
    }

    private async void OnAddTapped(object s, System.EventArgs e)
    {
      // When adding is disabled, the handler returns before the press animation runs.
      if (!Model.IsEnabledAddButton)
      {
        return;
      }

      await Helper.UI.AnimationHelper.AnimatePress(s);

      // Model.New runs in the background, and the new record opens in an editable card page.
      ContainerPage.LoadInBackground(() => Model.New(),
          LangHelper.T("8919#Neuer \"{0}\" wird hinzugefügt", Model.Key.DefDb().Singular),
          newUTrans =>
          {
            Helper.UI.NavigationHelper.ShowPage(ContainerPage,
                () => new CardUTransPage(ContainerPage, newUTrans, false));
          });
    }


    protected override async void SaveTap(object s, System.EventArgs e)
    {
      await Helper.UI.AnimationHelper.AnimatePress(s);
      SaveChangesSequence();
    }

    protected override CarouselBase CreateCarouselPage() => new CardUTransCarouselPage((NavPage) ContainerPage.Previous, Model);

    protected override bool SimpleSave(SaveChangesResultContainer saveChangesResultContainer)
    {
      // New records return false. For existing records, the success alert appears only when no
      // result container is given.
      if (IsNew)
      {
        return false;
      }

      if (saveChangesResultContainer == null)
      {
        ContainerPage.ShowAlert(LangHelper.T("8853#Ihre Änderungen an {0} sind erfolgreich gespeichert.", Model.CardName));
      }

      return true;
    }

    protected override void Save(SaveChangesResultContainer saveChangesResultContainer)
    {
      // Until the record has been created, the save records an error on the model's mandatory
      // field and shows it instead of calling the base save.
      if (!Model.IsUtransCreated)
      {
        Model.ChangeRange.SaveErrors.Add(new SysError
        {
          FId = Model.MandatoryFId,
          Message = LangHelper.T("8717#Dieses Feld ist obligatorisch")
        });

        ShowFieldErrors();
        return;
      }

      base.Save(saveChangesResultContainer);

    }
  }
}
