// Stand-ins for the Android-only services that MainActivity registers and for those the app takes
// from DependencyService: they print what a phone would show and take no device action, but for the file picker, the
// download folder and the app's log file, which read and write files on this machine.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CyroTix.Mobile.Droid.Helper;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Interface.Helper;
using CyroTix.Mobile.Interface.Media;
using CyroTix.Mobile.Interface.Permission;
using CyroTix.Mobile.Interface.Service;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model.Environment;
using CyroTix.Mobile.Model.Media;
using log4net;
using log4net.Appender;
using log4net.Util;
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

	/// <summary>
	/// The app's log file (the file of its log4net appender, 009 Log4NetHelper): sent packed by 010's ZipFileHelper into the
	/// download folder, with no mail client here but the console's '(mail &lt;path&gt;)'; reset emptied.
	/// </summary>
	internal class ConsoleMessagingService : IMessagingService
	{
		private static FileAppender Appender => LogManager.GetAllRepositories().SelectMany(r => r.GetAppenders()).OfType<FileAppender>().First();

		/// <summary>A relative file lies in the app's folder, as log4net takes it.</summary>
		private static string LogFile => SystemInfo.ConvertToFullPath(Appender.File);

		public Task<bool> SendLogArchiveToEmail()
		{
			if (!CheckLogFileExistence())
				return Task.FromResult(false);
			var archive = Path.Combine(ConsoleDocumentViewer.Download, Path.GetFileNameWithoutExtension(LogFile) + ".zip");
			using (var zip = new ZipArchive(File.Create(archive), ZipArchiveMode.Create))
				ZipFileHelper.CreateEntryFromFile(zip, LogFile, Path.GetFileName(LogFile));
			Console.WriteLine("(mail " + archive + ")");
			return Task.FromResult(true);
		}

		/// <summary>The file is emptied; the appender lets go of it (ActivateOptions closes its writer) and opens it again to write on.</summary>
		public Task<bool> ResetLogs()
		{
			File.WriteAllBytes(LogFile, new byte[0]);
			Appender.ActivateOptions();
			return Task.FromResult(true);
		}

		public bool CheckLogFileExistence() => File.Exists(LogFile);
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

	/// <summary>The phone's camera (010 DroidCameraProvider): there is none here, so no picture or video is taken.</summary>
	internal class ConsoleCameraProvider : ICameraProvider
	{
		public Task<FileInformation> TakePictureAsync() => NoCamera();
		public Task<FileInformation> TakeVideoAsync() => NoCamera();

		private static Task<FileInformation> NoCamera()
		{
			Console.WriteLine("(no camera)");
			return Task.FromResult<FileInformation>(null);
		}
	}

	/// <summary>
	/// The phone's file picker and download folder (010 DocumentViewerDroid): the picker asks on the screen for a file's
	/// path ('answer &lt;path&gt;') and reads the file from the disk; the download folder is Download in the device's
	/// folder; a document opened prints its file.
	/// </summary>
	internal class ConsoleDocumentViewer : IDocumentViewer
	{
		private string _lastDownloaded;

		internal static string Download =>
			Directory.CreateDirectory(Path.Combine(((ConsolePlatform)RuntimeEnvironment.Platform).Folder, "Download")).FullName;

		public Task<FileInformation> TakeFileFromFiles(Action<FileInformation> fileSelectedEventHandeler) => Pick("file to add", fileSelectedEventHandeler);

		public Task<FileInformation> TakeFileFromGallery() => Pick("picture to add", null);

		/// <summary>A path that can't be read is a picker left without a choice: null.</summary>
		private static Task<FileInformation> Pick(string question, Action<FileInformation> picked)
		{
			var result = new TaskCompletionSource<FileInformation>();
			Screen.Ask(question + " (answer <path>)", new string[0], path =>
			{
				FileInformation file = null;
				try
				{
					var content = File.ReadAllBytes(path);
					var name = Path.GetFileName(path);
					file = new FileInformation { FileName = name, FilePath = path, FileExtension = FileHelper.GetFileExtension(name), FileSize = content.Length, Content = content };
				}
				catch (Exception e)
				{
					Console.WriteLine("(no file: " + e.Message + ")");
				}
				if (file != null)
					picked?.Invoke(file);
				result.SetResult(file);
			});
			return result.Task;
		}

		public Task<string> GetDownloadDirectoryPath(bool viaPicker = false) => Task.FromResult(Download);

		/// <summary>Into the download folder, whatever <paramref name="path"/> says, as the phone does.</summary>
		public Task<bool> SaveFileAsync(byte[] content, string path, string documentName, bool isLocal = false)
		{
			File.WriteAllBytes(_lastDownloaded = Path.Combine(Download, documentName), content);
			return Task.FromResult(true);
		}

		/// <summary>Into the download folder; unless <paramref name="overwrite"/>, a name taken gets a number: name(1).ext.</summary>
		public Task<FileInformation> DownloadDocumentFile(byte[] content, string name, bool overwrite = false, bool withoutContent = false, bool viaPicker = false)
		{
			var fileName = name;
			for (var i = 1; !overwrite && File.Exists(Path.Combine(Download, fileName)); i++)
				fileName = Path.GetFileNameWithoutExtension(name) + "(" + i + ")" + Path.GetExtension(name);
			File.WriteAllBytes(_lastDownloaded = Path.Combine(Download, fileName), content);
			return Task.FromResult(new FileInformation { FileName = fileName, FilePath = Download, FileExtension = FileHelper.GetFileExtension(name) });
		}

		public void ShowDocumentFile() => Console.WriteLine("(open " + _lastDownloaded + ")");

		public void ViewDocumentFromLocal(string docName) => Console.WriteLine("(open " + Path.Combine(Download, docName) + ")");

		public Task<byte[]> GetFileContent(string path) =>
			File.Exists(path) ? Task.FromResult(File.ReadAllBytes(path)) : throw new FileNotFoundException(path);

		public void DeleteFile(string path) => File.Delete(path);

		public bool IsPathExists(string path) => Directory.Exists(path);

		public bool IsFileExists(string path, string documentName) => File.Exists(Path.Combine(path, documentName));

		/// <summary>The folder picker of Windows and iOS; the Android app never asks for it.</summary>
		public Task<string> GetPickedFolderPath() => throw new NotSupportedException();
	}
}
