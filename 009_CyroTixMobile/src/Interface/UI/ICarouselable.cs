/*
 * Lets an item carry an optional index and a reference to its CarouselBase.
 */
using CyroTix.Mobile.UI.Pages.Card.Carousel;

namespace CyroTix.Mobile.Interface.UI
{
    public interface ICarouselable
    {
        int? Index { get; set; }
        CarouselBase Carousel { get; set; }
    }
}
