/*
 * Holds two lists of integer field identifiers, one for hidden and one for disabled card fields,
 * which callers fill through the returned references.
 */
using System.Collections.Generic;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public class CardFieldStates
    {
        private List<int> _hiddenFields = new List<int>();
        private List<int> _disabledFields = new List<int>();

        public List<int> HiddenFields { get { return _hiddenFields; } }
        public List<int> DisabledFields { get { return _disabledFields; } }
    }
}
