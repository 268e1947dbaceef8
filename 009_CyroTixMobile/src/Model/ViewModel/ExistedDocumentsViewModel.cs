/*
 * Wraps a single bindable list of document cells for a view to bind to; it starts null, and only
 * assigning a new list, not editing the existing one, notifies bindings.
 */
#region Using

using System.Collections.Generic;
using Xamarin.Forms;

#endregion

namespace CyroTix.Mobile.Model.ViewModel
{
    public class ExistedDocumentsViewModel : BindableObject
    {
        public static readonly BindableProperty ExistedDocumentsListProperty = BindableProperty.Create(
            "ExistedDocumentsList", typeof(List<ExistedDocumentsListCell>), typeof(ExistedDocumentsViewModel));

        public List<ExistedDocumentsListCell> ExistedDocumentsList
        {
            get => (List<ExistedDocumentsListCell>) GetValue(ExistedDocumentsListProperty);
            set => SetValue(ExistedDocumentsListProperty, value);
        }
    }
}
