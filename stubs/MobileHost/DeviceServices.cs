// Stand-ins for the Android-only services that MainActivity registers and for those the app takes
// from DependencyService: they print what a phone would show and take no device action.
using System;
using System.Threading.Tasks;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Interface.Helper;
using CyroTix.Mobile.Interface.Media;
using CyroTix.Mobile.Interface.Permission;
using CyroTix.Mobile.Interface.Service;
using CyroTix.Mobile.Interface.UI;
using Xamarin.Forms;

namespace CyroTix.MobileHost
{
	/// <summary>A fixed-pitch measure: half the font size a character, 1.2 font sizes high.</summary>
	internal class ConsoleTextMeter : ITextMeter
	{
		public Size MeasureTextSize(string text, double fontSize, string fontName = null)
			=> new Size((text ?? "").Length * fontSize * 0.5, fontSize * 1.2);

		public string GetCroppedText(string initialText, double fontSize, double controlWidth, double coefficient, string textFont = null)
		{
			var text = initialText;
			var cropped = false;
			while (!string.IsNullOrEmpty(text) && MeasureTextSize(text, fontSize).Width > controlWidth * coefficient)
			{
				text = text.Remove(text.Length - 1, 1);
				cropped = true;
			}
			return cropped ? text + "..." : text;
		}
	}

	internal class ConsoleProgress : IProgress
	{
		public string Title { get; set; }
		public int PercentComplete { get; set; }
		public bool IsShowing { get; private set; }

		public void Show()
		{
			IsShowing = true;
			Console.WriteLine("(progress: " + Title + " " + PercentComplete + "%)");
		}

		public void Hide() => IsShowing = false;
	}

	/// <summary>No mail client here: nothing is sent.</summary>
	internal class ConsoleMessagingService : IMessagingService
	{
		public Task<bool> SendLogArchiveToEmail() => Task.FromResult(false);
		public Task<bool> ResetLogs() => Task.FromResult(false);
		public bool CheckLogFileExistence() => false;
	}

	/// <summary>A desktop process asks no one for permissions.</summary>
	internal class ConsolePermissionManager : IPermissionManager
	{
		public Task<bool> CheckPermission(PermissionType permissionType) => Task.FromResult(true);
	}

	internal class ConsoleDialogService : IDialogService
	{
		public void DisplayThreebuttonDialog(string title, string message, string yesText, string noText, string cancelText,
			Action yesAction = null, Action noAction = null, Action cancelAction = null)
		{
			Screen.Ask(title + ": " + message, new[] { yesText, noText, cancelText }, answer =>
			{
				if (answer == yesText) yesAction?.Invoke();
				else if (answer == noText) noAction?.Invoke();
				else cancelAction?.Invoke();
			});
		}
	}

	internal class ConsolePhoneDialer : IPhoneDialer
	{
		public bool PromptToDial(string number)
		{
			Console.WriteLine("(dial " + number + ")");
			return true;
		}
	}

	internal class ConsoleClipboardService : IClipboardService
	{
		public static string Text { get; private set; }
		public void CopyToClipboard(string text) => Text = text;
	}
}
