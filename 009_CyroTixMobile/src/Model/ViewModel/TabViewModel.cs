/*
 * Models a tab as a bindable name, label, custom flag, description and icon URI plus a list of
 * groups; each group holds a name, icon, database number and an action rule with arguments. Groups
 * resolve their icon through the image cache at construction, falling back to a default catalog
 * image when no icon name is given.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using CyroTix.Shared.Controls.DrawingContext;
using Xamarin.Forms;

#endregion

namespace CyroTix.Mobile.Model.ViewModel
{
    public class TabGroupViewModel : BindableObject
    {
        public static readonly BindableProperty DefDbNoProperty = BindableProperty.Create(
            "DefDbNo", typeof(int), typeof(TabGroupViewModel), 0);

        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(
            "IconSource", typeof(ImageSource), typeof(TabGroupViewModel));

        public static readonly BindableProperty NameProperty = BindableProperty.Create(
            "Name", typeof(string), typeof(TabGroupViewModel));

        /// <summary>
        /// Readonly only fixes the array reference; its elements can still be replaced by anyone
        /// holding the array.
        /// </summary>
        public readonly KeyValuePair<string, object>[] Arguments;

        public TabGroupViewModel(string name, string icon, string actionRule,
            KeyValuePair<string, object>[] arguments)
        {
            Name = name;
            ActionRule = actionRule;
            Arguments = arguments;

            // With no icon name, the cache is asked for "defaultcatalog" at size 96 directly;
            // otherwise the given name is requested with "defaultcatalog" passed as an extra
            // argument.
            if (string.IsNullOrEmpty(icon))
            {
                IconSource = ImageCache.Instance().Uri(
                    ImageCacheSize.Size96, "defaultcatalog");
            }
            else
            {
                IconSource = ImageCache.Instance().Uri(
                    ImageCacheSize.Size96, icon, "defaultcatalog");
            }
        }

        /// <summary>
        /// Set once in the constructor and not bindable, so changing it needs a new group instance.
        /// </summary>
        public string ActionRule { get; }

        /// <summary>
        /// Never set by the constructor, so it stays 0 until assigned.
        /// </summary>
        public int DefDbNo
        {
            get => (int) GetValue(DefDbNoProperty);
            set => SetValue(DefDbNoProperty, value);
        }

        public string Name
        {
            get => (string) GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public ImageSource IconSource
        {
            get => (ImageSource) GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }
    }

    [DebuggerDisplay("TabViewModel: Name={Name},Label={Label}")]
    public class TabViewModel : BindableObject
    {
        public static readonly BindableProperty GroupsProperty = BindableProperty.Create(
            "Groups", typeof(List<TabGroupViewModel>), typeof(TabViewModel));

        public static readonly BindableProperty NameProperty = BindableProperty.Create(
            "Name", typeof(string), typeof(TabViewModel));

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            "Label", typeof(string), typeof(TabViewModel));

        public static readonly BindableProperty IsCustomTabProperty = BindableProperty.Create(
            "IsCustomTab", typeof(bool), typeof(TabViewModel), false);

        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
            "Description", typeof(string), typeof(TabViewModel));

        public static readonly BindableProperty IconUriProperty = BindableProperty.Create(
            "IconUri", typeof(string), typeof(TabViewModel));

        /// <summary>
        /// Groups gets a fresh empty list here, so it is non-null after construction unless later
        /// set to null; Description and IconUri stay null with this overload.
        /// </summary>
        public TabViewModel(string name, string label, bool isCustomTab)
        {
            Name = name;
            Label = label;
            IsCustomTab = isCustomTab;
            Groups = new List<TabGroupViewModel>();
        }

        /// <summary>
        /// Runs the three-argument constructor first, then fills in description and icon URI.
        /// </summary>
        public TabViewModel(string name, string label, bool isCustomTab,
            string description, string iconUri) :
            this(name, label, isCustomTab)
        {
            Description = description;
            IconUri = iconUri;
        }

        /// <summary>
        /// Adding groups to the existing list does not notify bindings; assign a new list to make
        /// bound views refresh.
        /// </summary>
        public List<TabGroupViewModel> Groups
        {
            get => (List<TabGroupViewModel>) GetValue(GroupsProperty);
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
