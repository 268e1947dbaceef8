namespace CyroTix.Mobile.Model.ViewModel
{
    /// <summary>
    /// Texts and values of the document action dialog (check in, check out, publish, version
    /// change, category); the dialog binds to it. Only the values the chosen action needs are set.
    /// </summary>
    public class DocumentChPubVchViewModel
    {
        public string ViewTitle { get; set; }

        public string ViewDetails { get; set; }

        public string PathLabel { get; set; }

        /// <summary>
        /// The local file or folder path; the dialog writes the path picked by the user back here.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Whether the browse button is offered for the path.
        /// </summary>
        public bool BrowseVisible { get; set; }

        public string CommentLabel { get; set; }

        public string CategoryLabel { get; set; }

        public string OldValueLabel { get; set; }

        /// <summary>
        /// The current value shown read-only, e.g. the current version number.
        /// </summary>
        public string OldValue { get; set; }

        public string NewValueLabel { get; set; }
    }
}
