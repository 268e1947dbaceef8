/*
 * Colors a field's separator line from four flags, recomputing the color whenever any flag is set.
 * Error and warning exclude each other: setting one true clears the other, while setting either
 * false leaves the other unchanged. The getters are private, so outside code can only push state
 * in.
 */
using CyroTix.Mobile.UI.Settings;

namespace CyroTix.Mobile.UI.Controls
{
    public partial class EntryFieldSeparatorLine
    {
        private bool _isFieldUpdatingBlocked;
        private bool _isEditable = true;
        private bool _isError;
        private bool _isWarning;

        public bool IsFieldUpdatingBlocked
        {
            private get => _isFieldUpdatingBlocked;
            set
            {
                _isFieldUpdatingBlocked = value;
                UpdateState();
            }
        }

        public bool IsEditable
        {
            private get => _isEditable;
            set
            {
                _isEditable = value;
                UpdateState();
            }
        }

        public bool IsError
        {
            private get => _isError;
            set
            {
                _isError = value;
                if (value)
                {
                    _isWarning = false;
                }
                UpdateState();
            }
        }

        public bool IsWarning
        {
            private get => _isWarning;
            set
            {
                _isWarning = value;
                if (value)
                {
                    _isError = false;
                }
                UpdateState();
            }
        }

        public EntryFieldSeparatorLine()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Flags are checked in a fixed priority: warning, error, blocked updating, not editable,
        /// then the edit-mode color. For example, a blocked, non-editable line with IsError true
        /// shows the error color; after IsError = false it shows the read-only color, not the
        /// disabled one.
        /// </summary>
        private void UpdateState()
        {
            if (IsWarning)
            {
                Line.BackgroundColor = UiConst.WarningLineColor;
            }
            else if (IsError)
            {
                Line.BackgroundColor = UiConst.ErrorLineColor;
            }
            else if (IsFieldUpdatingBlocked)
            {
                Line.BackgroundColor = UiConst.ReadOnlyModeFieldsSeparationLineColor;
            }
            else if (!IsEditable)
            {
                Line.BackgroundColor = UiConst.DisabledModeFieldsSeparationLineColor;
            }
            else
            {
                Line.BackgroundColor = UiConst.EditModeFieldsSeparationLineColor;
            }
        }
    }
}
