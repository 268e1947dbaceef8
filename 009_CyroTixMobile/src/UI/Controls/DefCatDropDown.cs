using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Pages.Card.Model;

namespace CyroTix.Mobile.UI.Controls
{
    /// <summary>
    /// Field control of a file field: it shows the stored value (the file reference) and cannot
    /// be typed into; files are attached through the card's documents page.
    /// </summary>
    public class DefCatDropDown : FieldEntry, IFieldControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefCatDropDown"/> class.
        /// </summary>
        public DefCatDropDown(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
            : base(model, mobileField, isReadOnlyMode)
        {
            base.IsEditable = false;
        }

        /// <summary>
        /// Stays false whatever edit mode the card switches to.
        /// </summary>
        bool IFieldControl.IsEditable
        {
            get => false;
            set => base.IsEditable = false;
        }
    }
}
