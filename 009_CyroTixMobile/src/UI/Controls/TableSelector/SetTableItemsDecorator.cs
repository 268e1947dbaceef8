/*
 * Adapts a table selector field to ISetTableItems: the wrapped view is cast to
 * TableSelectorControl, and the write-only TableItems property hands each list straight to that
 * control.
 */
using System.Collections.Generic;
using CyroTix.Mobile.UI.Pages.Card.Model;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.TableSelector
{
    public class SetTableItemsDecorator : EntryFieldContainer, ISetTableItems
    {
        private readonly TableSelectorControl _tableSelectorControl;

        public SetTableItemsDecorator(View fieldEntrView, CardModelAdapter modelAdapter, EntryFieldSeparatorLine separatorLine) : base(fieldEntrView, modelAdapter, separatorLine)
        {
            _tableSelectorControl = fieldEntrView as TableSelectorControl;
        }
        public List<int> TableItems { set => _tableSelectorControl.TableItems = value; }
    }
}
