/*
 * Plain data holder pairing a card name with a table number.
 */
namespace CyroTix.Mobile.Model {
    public class CardSearchModel {
        public string CardName { get; set; }
        public int TableNo { get; set; }
    }
}
