/*
 * A service coordinator tile stands for a saved favorite selection and opens that selection when
 * tapped. The constructor stores the FavoriteInfo and attaches the tap recognizer. On each tap a
 * new SelectionViewModel is built for the favorite's SelId. If its result has an error message, an
 * alert shows it and nothing opens. Otherwise NavigationHelper shows a SelectionPage for that id
 * and name on the container page.
 */
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.UI.Pages.Selection;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Selection.Common.ServiceCoordinator;
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.ServiceCoordinator
{
    public class ServiceCoordinatorFavoriteItem
        : ServiceCoordinatorItem
    {
        public FavoriteInfo FavoriteInfo { get; }

        public ServiceCoordinatorFavoriteItem(
            ServiceCoordinatorView page,
            Thickness thickness,
            FavoriteInfo info)
            : base(page, thickness, info)
        {
            FavoriteInfo = info;

            RegisterTappedEvent(page);
        }

        /// <summary>
        /// Sealed because the constructor calls it, so no further subclass can override a method
        /// that runs before its own constructor.
        /// </summary>
        public sealed override void RegisterTappedEvent(ServiceCoordinatorView page)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += delegate (object sender, EventArgs evtArgs)
            {
                var temp = new SelectionViewModel(FavoriteInfo.SelId);

                if (!string.IsNullOrEmpty(temp?.Result?.ErrorMessage))
                {
                    AlertHelper.DisplayAlert(page.ContainerPage, UiResource.DisplayMessage.AlertInfoTitle,
                        temp.Result?.ErrorMessage, null, UiResource.DisplayMessage.AlertCancelText);
                    return;
                }

                // ContainerPage must be a NavPage here; otherwise the `as` casts pass null.
                NavigationHelper.ShowPage(page.ContainerPage as NavPage,
                    () => new SelectionPage(page.ContainerPage as NavPage, FavoriteInfo.SelId,
                        FavoriteInfo.Name));
            };

            GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Visibility is set directly, with no other state involved.
        /// </summary>
        public override void SetIsVisible(bool value)
        {
            IsVisible = value;
        }
    }
}
