/*
 * Animates a color change on a visual element and returns the animation as a task that can be
 * awaited.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyroTix.Mobile.Helper.UI {
    public static class ViewExtensions {
		public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null) {
			// Each channel is interpolated linearly in t. With t = 0.25, a red channel going from
			// 0.2 to 1.0 gives 0.2 + 0.25 * 0.8 = 0.4.
			Func<double, Color> transform = (t) => Color.FromRgba(
				fromColor.R + t * (toColor.R - fromColor.R),
				fromColor.G + t * (toColor.G - fromColor.G),
				fromColor.B + t * (toColor.B - fromColor.B),
				fromColor.A + t * (toColor.A - fromColor.A));

			return ColorAnimation(self, "ColorTo", transform, callback, length, easing);
		}

		private static Task<bool> ColorAnimation(VisualElement element, string name, Func<double, Color> transform, Action<Color> callback, uint length, Easing easing) {
			easing = easing ?? Easing.Linear;

			var taskCompletionSource = new TaskCompletionSource<bool>();

			// Frames are 16 ms apart. The finished callback completes the task with the cancelled
			// flag, so the awaited result is true when the animation was stopped early.
			element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));

			return taskCompletionSource.Task;
		}
	}
}
