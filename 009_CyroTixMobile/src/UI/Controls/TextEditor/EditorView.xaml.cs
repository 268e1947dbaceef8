/*
 * Wraps a full-size CustomEditor in a relative layout with an optional footer pinned to the
 * bottom, and tracks whether the user has edited the text. The constructor adds the editor; the
 * footer is added later, when FooterView is set. The editor's height is computed at layout time as
 * the parent height minus the footer's HeightRequest, so a footer must be assigned before the view
 * is laid out.
 */
using System.Collections.Generic;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Controls.TextEditor
{
    using Model;

    public partial class EditorView : ContentView, IContentView
    {
        public EditorView(string text)
        {
            InitializeComponent();
            AddEditor(text);
        }

        public NavPage ContainerPage { get; set; }

        public List<CustomButtonModel> StaticButtons => null;

        private CustomEditor _editor;
        private ContentView _footer;

        /// <summary>
        /// The setter ignores values that are not ContentViews. It does nothing until the layout
        /// already holds a child, the editor added by the constructor. Each assignment adds another
        /// child.
        /// </summary>
        public INavFooter<StackLayout> FooterView
        {
            get => _footer as INavFooter<StackLayout>;
            set
            {
                _footer = value as ContentView;
                if (_footer is null)
                    return;
                if (ContentStack.Children.Count == 0)
                    return;
                // The footer spans the full width, and its top sits at the parent height minus its
                // own HeightRequest; a 60-high footer in a 600-high layout starts at y = 540.
                ContentStack.Children.Add(_footer, Constraint.Constant(0),
                    Constraint.RelativeToParent(parent => parent.Height - _footer.HeightRequest),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.Constant(_footer.HeightRequest));
            }
        }

        private void AddEditor(string text)
        {
            _editor = new CustomEditor
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                ContainerView = this,
                Text = text
            };
            // The handlers are attached after Text is set in the initializer, so the initial text
            // does not mark the view as changed.
            _editor.Completed += EditorCompleted;
            _editor.TextChanged += EditorTextChanged;
            ContentStack.Children.Add(_editor, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height - _footer.HeightRequest));
        }

        public string Text
        {
            get => _editor.Text;
            set => _editor.Text = value;
        }

        public bool TextHasChanged { get; set; }

        private void EditorTextChanged(object sender, TextChangedEventArgs e)
        {
            var oldText = e.OldTextValue;
            var newText = e.NewTextValue;
            // A change counts only if the old and new values differ and are not both empty: null
            // to empty leaves the flag clear, while "a" to "ab" sets it. This handler never clears
            // the flag; EditorEntryPage resets it.
            if (newText != oldText)
                if (!string.IsNullOrEmpty(oldText) || !string.IsNullOrEmpty(newText))
                    TextHasChanged = true;
        }

        private static void EditorCompleted(object sender, System.EventArgs e)
        {
            if (!(sender is Editor editor))
                return;
            var value = editor.Text;
        }
    }
}
