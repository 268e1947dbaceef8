/*
 * Shows object-category cards in a carousel. Each card page comes from CreateNewPage. Neighbouring
 * cards come from asking the record API for the previous, next or first object category. Each
 * non-null API result is wrapped in an ObjCatModel, and a null result returns null.
 */
using System;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using Xamarin.Forms;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Mobile.UI.Pages.Card.Carousel
{
    public class CardObjCatCarouselPage : CarouselBase, ICardPage
    {
        public CardObjCatCarouselPage(NavPage current, ObjCatModel model, bool startInReadOnlyMode = false, bool showSavedMessage = false)
            : base(current, model, startInReadOnlyMode, showSavedMessage)
        {
        }

        /// <summary>
        /// The adapter is cast with `as`, so a model that is not an ObjCatModel reaches the page as
        /// null; Index and Carousel link the page back to its slot.
        /// </summary>
        protected override ContentPage CreateNewPage(CardModelAdapter stateTableRreader, int index)
            => new CardObjCatPage(CurrentContainerPage, stateTableRreader as ObjCatModel, StartInReadOnlyMode) { Index = index, Carousel = this };

        protected override CardModelAdapter GetPrevModel(CardModelAdapter reader)
        {
            switch (CallableFactory.Call<IRecordApi>().GetPrevObjCat(reader.Key))
            {
                case var prev when prev != null:
                    return new ObjCatModel(prev);

                default: return null;
            }
        }

        protected override CardModelAdapter GetNextModel(CardModelAdapter reader)
        {
            switch (CallableFactory.Call<IRecordApi>().GetNextObjCat(reader.Key))
            {
                case var next when next != null:
                    return new ObjCatModel(next);

                default: return null;
            }
        }

        protected override CardModelAdapter GetFirstModel(CardModelAdapter reader)
        {
            // Unlike prev/next, this lookup is keyed by the model's table number rather than its
            // record key.
            switch (CallableFactory.Call<IRecordApi>().GetFirstObjCat(reader.ObjCatTableNo))
            {
                case var first when first != null:
                    return new ObjCatModel(first);

                default: return null;
            }
        }

        protected override CardModelAdapter CreateModel(StateTableReader reader) => new ObjCatModel(reader);

        /// <summary>
        /// Intentionally empty override; nothing is reloaded here.
        /// </summary>
        protected override void Refresh()
        {
        }

        public ICardView InnerView => (CurrentPage as ICardPage)?.InnerView;
        /// <summary>
        /// Yields -1 when there is no current page or it is not an ICardPage.
        /// </summary>
        public int TableNo => (CurrentPage as ICardPage)?.TableNo ?? -1;
    }
}
