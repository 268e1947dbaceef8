/*
 * Returns one of three values depending on the runtime platform name; Windows and any platform not
 * listed fall back to the WinPhone value.
 */
using Xamarin.Forms;

namespace CyroTix.Mobile.Helper.Extensions {
    public static class Device {

		public static T OnPlatform<T>(T iOS, T Android, T WinPhone) {
			switch (global::Xamarin.Forms.Device.RuntimePlatform)
			{
				case @"iOS": return iOS;
				case @"Android": return Android;
				case @"WinPhone": case @"Windows": return WinPhone;
				default: return WinPhone;
			}
		}
    }
}
