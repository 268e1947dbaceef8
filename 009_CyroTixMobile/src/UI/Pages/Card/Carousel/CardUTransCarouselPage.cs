/*
 * Builds a card carousel for UTrans records, creating CardUTransPage views and fetching previous,
 * next and first records from the server through CallableFactory.Call<IRecordApi>(). Each lookup
 * is scoped by the OTransRecord key of the current model. A null reader from the server means
 * there is no such neighbour. Unlike the trans carousel, these models carry no position, so
 * CreateModel wraps a reader without calling the server.
 */
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;
using Xamarin.Forms;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.Network.Lib.Dispatcher;

namespace CyroTix.Mobile.UI.Pages.Card.Carousel
{
    public class CardUTransCarouselPage : CarouselBase
    {
        public CardUTransCarouselPage(NavPage current, UTransModel model, bool showInReadOnly = false, bool showSavedMessage = false) : base(current, model, showInReadOnly, showSavedMessage)
        { }

        /// <summary>
        /// The as cast passes a null model to the page instead of throwing when the adapter is not
        /// a UTransModel.
        /// </summary>
        protected override ContentPage CreateNewPage(CardModelAdapter stateTableRreader, int index) => new CardUTransPage(CurrentContainerPage,	stateTableRreader as UTransModel, StartInReadOnlyMode) { Index = index , Carousel = this };

        protected override CardModelAdapter GetPrevModel(CardModelAdapter model)
        {
            var customReader = (UTransModel) model;
            // The two keys are passed in different orders: the inner record gives its unique id
            // and then its table number, while the OTrans record gives its table number and then
            // its unique id.
            var reader = CallableFactory.Call<IRecordApi>().GetPrevUTrans(customReader.InnerRecord.Key.UniqueId, customReader.InnerRecord.Key.DefDbTableNo,
                                                                          customReader.OTransRecord.Key.DefDbTableNo, customReader.OTransRecord.Key.UniqueId);			
            return reader == null ? null : new UTransModel(reader);
        }

        protected override CardModelAdapter GetNextModel(CardModelAdapter model)
        {
            var customReader = (UTransModel) model;
            var reader = CallableFactory.Call<IRecordApi>().GetNextUTrans(customReader.InnerRecord.Key.UniqueId, customReader.InnerRecord.Key.DefDbTableNo,
                                                                          customReader.OTransRecord.Key.DefDbTableNo, customReader.OTransRecord.Key.UniqueId);	
            return reader == null ? null : new UTransModel(reader);
        } 

        protected override CardModelAdapter GetFirstModel(CardModelAdapter reader)
        {
            var customReader = (UTransModel) reader;
            // Only the inner table number is sent, because finding the first record does not need
            // the current record's unique id.
            var firstReader = CallableFactory.Call<IRecordApi>().GetFirstUTrans(customReader.InnerRecord.Key.DefDbTableNo,
                                                                                customReader.OTransRecord.Key.DefDbTableNo, customReader.OTransRecord.Key.UniqueId);
            return firstReader == null ? null : new UTransModel(firstReader);
        }

        protected override CardModelAdapter CreateModel(StateTableReader reader)
        {
            // No position lookup is made here; the reader is wrapped as it is, so this step makes
            // no server call.
            return new UTransModel(reader);
        }

        protected override void Refresh()
        {
        }
    }
}
