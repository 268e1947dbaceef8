/*
 * View model for one compact tab group. It holds the group's name, icon, action rules and fixed
 * argument array, and exposes name, icon and DefDbNo as bindable properties for the UI. The icon
 * is turned into an image source once, in the constructor, through the shared ImageCache at the 96
 * size. ActionRules and Arguments keep the references passed in, without null checks.
 */
using System.Collections.Generic;

using CyroTix.Process.Lib.Compact;
using CyroTix.Shared.Controls.DrawingContext;

using Xamarin.Forms;

namespace CyroTix.Mobile.Model.ViewModel {
    public class CompactTabGroupViewModel : BindableObject{

        /// <summary>
        /// Readonly field, so the array reference is fixed after construction, though its elements
        /// can still be replaced.
        /// </summary>
        public readonly KeyValuePair<string, object>[] Arguments;

        public CompactTabGroupViewModel(string name, string icon, List<CompactMenuActionBase> actionRules, KeyValuePair<string, object>[] arguments) {
            this.Name = name;
            this.ActionRules = actionRules;
            this.Arguments = arguments;


            // With an icon name the cache is asked for that icon together with "defaultcatalog";
            // an empty or null name asks for "defaultcatalog" alone.
            if (!string.IsNullOrEmpty(icon) ) {
                IconSource = ImageCache.Instance().Uri(ImageCacheSize.Size96, icon, "defaultcatalog");
            } else {
                IconSource = ImageCache.Instance().Uri(ImageCacheSize.Size96, "defaultcatalog");
            }

            
        }

        public static readonly BindableProperty DefDbNoProperty   = BindableProperty.Create(nameof(DefDbNo), typeof(int), typeof(TabGroupViewModel), 0, BindingMode.OneWay);

        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource),
                                                                                typeof(ImageSource),
                                                                                typeof(TabGroupViewModel),
                                                                                null,
                                                                                BindingMode.OneWay);

        public static readonly BindableProperty NameProperty           = BindableProperty.Create(nameof(Name), typeof(string), typeof(TabGroupViewModel), null, BindingMode.OneWay);

       
        public int DefDbNo {
            get => (int) this.GetValue(DefDbNoProperty);
            set => this.SetValue(DefDbNoProperty, value);
        }

        public List<CompactMenuActionBase> ActionRules { get; set; }

        public string Name {
            get => (string) this.GetValue(NameProperty);
            set => this.SetValue(NameProperty, value);
        }
        public ImageSource IconSource {
            get => (ImageSource) this.GetValue(IconSourceProperty);
            set => this.SetValue(IconSourceProperty, value);
        }
    }
}
