/*
 * Hosts a field control and its separator line in one stacked layout, and keeps the line's color
 * flags and the error label below in step. The constructor adds the field view and the line to the
 * stack, clears any error, and copies the field's current editability to the line. Later
 * editability changes reach the line through an event, but only when the field dispatches them.
 * ShowError, ShowWarning and HideError each set the line flags and the label together.
 */
using System.Collections.Generic;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Pages.Card.Model;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls
{
    public partial class EntryFieldContainer
    {
        /// <summary>
        /// The constructor casts the passed view to this interface, so a view that does not
        /// implement IFieldControl fails with InvalidCastException before it is added to the stack.
        /// </summary>
        public readonly IFieldControl FieldEntry;

        private readonly CardModelAdapter _modelAdapter;
        private readonly EntryFieldSeparatorLine _separatorLine;

        private List<string> _shownErrors = new List<string>();

        public EntryFieldContainer(View fieldEntrView, CardModelAdapter modelAdapter, EntryFieldSeparatorLine separatorLine)
        {
            InitializeComponent();

            FieldEntry = (IFieldControl)fieldEntrView;
            _modelAdapter = modelAdapter;
            _separatorLine = separatorLine;

            EntryAndLineStack.Children.Add(fieldEntrView);
            EntryAndLineStack.Children.Add(_separatorLine);

            ContainerGrid.RowSpacing = -2;

            AddEditabilityStateChangeListener();
            // HideError leaves both line flags false and the label collapsed. The editability is
            // then read directly, because the event only reports changes made after subscription.
            HideError();

            UpdateEditatbilityState(FieldEntry.IsEditable);
        }

        private void UpdateEditatbilityState(bool isEditable)
        {
            _separatorLine.IsEditable = isEditable;
        }

        private void AddEditabilityStateChangeListener()
        {
            // A field that does not dispatch the event keeps the editability copied during
            // construction.
            if (FieldEntry is IEditabilityChangedEventDispatcher dispatcher)
            {
                dispatcher.EditablityStateChanged += OnFieldEditabilityChanged;
            }
        }

        private void OnFieldEditabilityChanged(object sender, bool isEditable)
        {
            UpdateEditatbilityState(isEditable);
        }

        /// <summary>
        /// Walks every message from the adapter and keeps the FieldToolTip of each one whose FId
        /// equals this field's FId; with no match the list is empty.
        /// </summary>
        private List<string> GetErrorsToShow()
        {
            var errosToShow = new List<string>();
            foreach (var message in _modelAdapter.Messages())
            {
                if (message.Value.FId == FieldEntry.Field.FId)
                {
                    errosToShow.Add(message.Value.FieldToolTip);
                }
            }

            return errosToShow;
        }

        public void ShowError(string errorMessage)
        {
            _separatorLine.IsError = true;
            ErrorLabel.ShowError(errorMessage);
        }

        public void ShowWarning(string warningMessage)
        {
            _separatorLine.IsWarning = true;
            ErrorLabel.ShowWarning(warningMessage);
        }

        public void HideError()
        {
            _separatorLine.IsError = false;
            _separatorLine.IsWarning = false;
            ErrorLabel.HideError();
        }
    }

    public class EntryFieldErrorEventArgs : System.EventArgs
    {
        public EntryFieldErrorEventType ErrorEventType { get; }
        public string ErrorMessage { get; }

        public EntryFieldErrorEventArgs(EntryFieldErrorEventType errorEventType, string errorMessage = null)
        {
            ErrorEventType = errorEventType;
            ErrorMessage = errorMessage;
        }
    }
}
