/*
 * XAML markup extension that turns its Source string into an image through
 * UiConst.LoadMobileResourceImage.
 */
using System;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.Helper.Extensions {
	[ContentProperty("Source")]
	[Preserve(AllMembers = true)]
	public class ImageResourceExtension:IMarkupExtension {

		public string Source {
			get; set;
		}

		public object ProvideValue(IServiceProvider serviceProvider) {
			if(serviceProvider == null)
				throw new ArgumentNullException(nameof(serviceProvider));

			// An unset Source gives null, so the target property receives no image and nothing is
			// loaded.
			if(Source == null)
				return null;

			return UiConst.LoadMobileResourceImage(Source);
		}
	}
}
