namespace CyroTix.Mobile.UI.Pages.Card.Interfaces
{
    /// <summary>
    /// Marks a page opened from a card to edit or pick one value (editor, signature, image,
    /// symbols, catalog search): a card navigating to it keeps its pending changes without asking
    /// to save them.
    /// </summary>
    public interface ICardSubPage
    {
    }
}
