/*
 * Builds a card carousel for trans child records, creating CardTransPage views and fetching
 * neighbouring models from the server through CallableFactory.Call<IRecordApi>(). Lookups use the
 * current record's key together with the key of its parent StateTableReader. Each model carries a
 * one-based position alongside its record. A null record from the server is returned as null,
 * meaning there is no such neighbour.
 */
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;
using Xamarin.Forms;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.Network.Lib.Dispatcher;

namespace CyroTix.Mobile.UI.Pages.Card.Carousel
{
    public class CardTransCarouselPage : CarouselBase
    {
        public CardTransCarouselPage(NavPage current, TransModel model, bool startInReadOnlyMode = false, bool showSavedMessage = false) : base(current, model, startInReadOnlyMode, showSavedMessage)
        { }

        /// <summary>
        /// The as cast passes a null model to the page instead of throwing when the adapter is not
        /// a TransModel.
        /// </summary>
        protected override ContentPage CreateNewPage(CardModelAdapter stateTableRreader, int index) => new CardTransPage(CurrentContainerPage,	stateTableRreader as TransModel, StartInReadOnlyMode) { Index = index , Carousel = this };

        protected override CardModelAdapter GetPrevModel(CardModelAdapter reader)
        {
            var customReader = (TransModel) reader;
            // These direct casts throw InvalidCastException if the model is not a TransModel or
            // its parent is not a StateTableReader. The server returns the record together with
            // its position.
            var prevRep = CallableFactory.Call<IRecordApi>().GetPrevTransChildAndPosition(customReader.Key, ((StateTableReader) customReader.ParentRecord).Key);
            return prevRep.Record == null ? null : new TransModel(prevRep.Record, prevRep.Position);
        }

        protected override CardModelAdapter GetNextModel(CardModelAdapter reader)
        {
            var customReader = (TransModel) reader;
            var nextRep = CallableFactory.Call<IRecordApi>().GetNextTransChildAndPosition(customReader.Key, ((StateTableReader) customReader.ParentRecord).Key);
            return nextRep.Record == null ? null : new TransModel(nextRep.Record, nextRep.Position);
        }
        
        protected override CardModelAdapter GetFirstModel(CardModelAdapter reader)
        {
            var customReader = (TransModel) reader;
            // The first child is found by table number and parent key rather than by the current
            // key, and it always gets position 1.
            var firstRecord = CallableFactory.Call<IRecordApi>().GetFirstTransChild(customReader.TableNo, ((StateTableReader)customReader.ParentRecord).Key);
            return firstRecord == null ? null : new TransModel(firstRecord, 1);
        }

        protected override CardModelAdapter CreateModel(StateTableReader reader)
        {
            var customReader = (StateTableTransReader)reader;
            // Adding one converts the server's position into the model's numbering: a returned 0
            // becomes 1, the same value GetFirstModel assigns to the first child.
            var position = CallableFactory.Call<IRecordApi>().GetTransChildPosition(reader.Key, ((StateTableReader)customReader.Parent(null, null)).Key);
            return new TransModel(reader, position + 1);
        }

        protected override void Refresh()
        {
        }
    }
}
