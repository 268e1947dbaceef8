namespace CyroTix.Mobile.Model.ViewModel
{
    /// <summary>
    /// The bindable properties of a <see cref="CardSearchResultCell"/>; a name's text is the
    /// binding path of the search result row's labels.
    /// </summary>
    public enum SearchResultsConst
    {
        CardId,
        CardName,
        CardDetails
    }
}
