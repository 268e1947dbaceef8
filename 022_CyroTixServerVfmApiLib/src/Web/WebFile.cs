/*
 * Models one file of a web package for an editor, keeping its display name, on-disk path,
 * extension and user/system status in step. User files carry a ".user_" marker before the
 * extension in FilePath, which FileName and ServerFileName strip again. Setting Name rebuilds
 * FilePath and raises change notifications. Contents and templates are fetched on demand rather
 * than stored.
 */
using System;
using System.ComponentModel;
using System.IO;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.VfmApi.Lib.Properties;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.License;
using Path = System.IO.Path;

namespace CyroTix.Server.VfmApi.Lib.Web
{
	[Serializable]
	public sealed class WebFile : ICloneable, INotifyPropertyChanged, IComparable
	{
		// ReSharper disable once InconsistentNaming
		public const string RegExForName = @"^[\w][\w().-]*$";
		private string _name;
		public int PackageId { get; set; }
		public string FileName => Path.GetFileName(FilePath).Replace(".user_", ".");
		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				// Rebuilds the path from the current directory, user flag and extension, so
				// "index" on a user file becomes "index.user_" plus the extension name.
				FilePath = Path.Combine(Path.GetDirectoryName(FilePath) ?? "", $"{value}{(IsUserFile ? ".user_" : ".")}{FileExtension}");
				OnNameChanged();
				OnPropertyChanged(nameof(FileName));
			}
		}
		public FileExtensions FileExtension { get; private set; }
		public string ImageName => !IsImage ? $"web_{FileExtension}_{(IsUserFile ? "user" : "system")}" : "document_image";
		public string FilePath { get; set; }
		public string ServerFileName
		{
			get
			{
				// The server path is the part of FilePath after the first "asp" directory segment,
				// matched case-insensitively.
				var wdsSlashes = $@"{Path.DirectorySeparatorChar}asp{Path.DirectorySeparatorChar}";
				var directory = Path.GetDirectoryName(FilePath);
				if(directory == null) {
					return "";
				}
				// Example: "d/asp/sub/a.user_x" yields "sub/a.x".
				var result = Path.Combine(directory, FileName).Substring(FilePath.IndexOf(wdsSlashes, StringComparison.InvariantCultureIgnoreCase) + wdsSlashes.Length);
				return result.Replace(Path.DirectorySeparatorChar.ToString(System.Globalization.CultureInfo.InvariantCulture), "/");
			}
		}
		public string ServerFilePath => $@"/Wave/WebPages/{PackageId}/{ServerFileName}";
		public string Template
		{
			get
			{
				// Looks up a resource named after the extension; returns empty when none exists.
				var o = Resources.ResourceManager.GetObject(FileExtension.ToString());
				return o != null ? o.ToString() : "";
			}
		}
		/// <summary>
		/// Calls the editor API on every read; nothing is cached.
		/// </summary>
		public string Content => CallableFactory.Call<IWebPackageEditorApi>().GetWebFileContent(FilePath);
		public bool IsUserFile { get; private set; }
		public bool IsImage => FileExtension == FileExtensions.Bmp || FileExtension == FileExtensions.Png || FileExtension == FileExtensions.Ico || FileExtension == FileExtensions.Jpg;

		private WebFile()
		{
		}

		public WebFile(int packageId, string filePath, FileExtensions fileExtension, bool isUserFile = false)
		{
			PackageId = packageId;
			IsUserFile = isUserFile;
			FileExtension = fileExtension;
			FilePath = IsUserFile ? filePath.ReplaceLast(".", ".user_") : filePath;
			// IsUserFile and FileExtension must already be set, because the Name setter uses them
			// to rebuild FilePath.
			Name = Path.GetFileNameWithoutExtension(FilePath);
		}

		public static string GetImageName(FileExtensions fileExt, bool isImage = false)
		{
			// Chooses "user" or "system" from the license check, not from any file.
			return !isImage ? $"web_{fileExt}_{(!LicenseGuard.IsSystemScripter(null) ? "user" : "system")}" : "document_image";
		}

		public object Clone()
		{
			// Name is assigned after FilePath, so its setter rebuilds the path from the copied
			// directory and flags.
			return new WebFile
			{
				PackageId = PackageId,
				IsUserFile = IsUserFile,
				FileExtension = FileExtension,
				FilePath = FilePath,
				Name = Name
			};
		}

		public object CloneAsUserFile()
		{
			return new WebFile
			{
				PackageId = PackageId,
				IsUserFile = true,
				FileExtension = FileExtension,
				FilePath = FilePath.ReplaceLast(".", ".user_"),
				Name = Name
			};
		}

		public int CompareTo(object obj)
		{
			// Orders files by ordinal comparison of their full paths.
			return string.CompareOrdinal(FilePath, ((WebFile)obj).FilePath);
		}

		/// <summary>
		/// Handlers are excluded from serialization.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler NameChanged;
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnNameChanged()
		{
			var handler = NameChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
		}
		private void OnPropertyChanged(string name)
		{
			var handler = PropertyChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
