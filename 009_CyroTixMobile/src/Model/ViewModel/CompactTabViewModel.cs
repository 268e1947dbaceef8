#region Using

using System.Collections.Generic;
using Xamarin.Forms;

#endregion

namespace CyroTix.Mobile.Model.ViewModel
{
    /// <summary>
    /// Bindable model for one section of the compact overview and the table groups it contains;
    /// the compact counterpart of <see cref="TabViewModel"/>.
    /// </summary>
    public class CompactTabViewModel : BindableObject
    {
        /// <summary>
        /// The name strings must match the wrapper properties below, since bindings by name resolve
        /// through them.
        /// </summary>
        public static readonly BindableProperty GroupsProperty = BindableProperty.Create(
            "Groups", typeof(List<CompactTabGroupViewModel>), typeof(CompactTabViewModel));

        public static readonly BindableProperty NameProperty = BindableProperty.Create(
            "Name", typeof(string), typeof(CompactTabViewModel));

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            "Label", typeof(string), typeof(CompactTabViewModel));

        /// <summary>
        /// Defaults to false when never set.
        /// </summary>
        public static readonly BindableProperty IsCustomTabProperty = BindableProperty.Create(
            "IsCustomTab", typeof(bool), typeof(CompactTabViewModel), false);

        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
            "Description", typeof(string), typeof(CompactTabViewModel));

        public static readonly BindableProperty IconUriProperty = BindableProperty.Create(
            "IconUri", typeof(string), typeof(CompactTabViewModel));

        /// <summary>
        /// Groups starts as a new empty list.
        /// </summary>
        public CompactTabViewModel(string name, string label, bool isCustomTab, string description, string iconUri)
        {
            Name = name;
            Label = label;
            IsCustomTab = isCustomTab;
            Description = description;
            IconUri = iconUri;
            // Created per instance here and not as the property default, because a default list
            // would be one list shared by every instance.
            Groups = new List<CompactTabGroupViewModel>();
        }

        /// <summary>
        /// List&lt;T&gt; raises no change events. Items added after a binding has read Groups show
        /// only once the property is set again.
        /// </summary>
        public List<CompactTabGroupViewModel> Groups
        {
            get => (List<CompactTabGroupViewModel>) GetValue(GroupsProperty);
            set => SetValue(GroupsProperty, value);
        }

        public string Name
        {
            get => (string) GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public string Label
        {
            get => (string) GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public bool IsCustomTab
        {
            get => (bool) GetValue(IsCustomTabProperty);
            set => SetValue(IsCustomTabProperty, value);
        }

        public string Description
        {
            get => (string) GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string IconUri
        {
            get => (string) GetValue(IconUriProperty);
            set => SetValue(IconUriProperty, value);
        }
    }
}
