/*
 * Caches decoded image sources and Xamarin.Forms Image views for each install id, loading image
 * bytes through FileApiWrapper on a miss. Instance keeps one cache per install id and falls back
 * to the calling thread's security token when no id is given. Each cache holds every entry kind in
 * one dictionary, told apart by the key's image type. Icon builds on Uri, so an icon miss also
 * fills the image-source entry for the same name and size. The Exist methods only look in the
 * dictionary and never load anything.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using Xamarin.Forms;

namespace CyroTix.Shared.Controls.DrawingContext {
	public sealed class ImageCache {
		private readonly string _installId;
		
		/// <summary>
		/// Static map from install id to its own cache, so different installs keep separate
		/// entries.
		/// </summary>
		private static readonly ThreadSafeDictionary<string, ImageCache> Instances = new ThreadSafeDictionary<string, ImageCache>();
		/// <summary>
		/// Holds every entry kind; values are ImageSource or Image depending on the key's image
		/// type, so readers cast on the way out.
		/// </summary>
		private readonly ThreadSafeDictionary<ImageCacheKey, Object> _bitmapImageCache = new ThreadSafeDictionary<ImageCacheKey, Object>();

		private ImageCache(string installId) {
			_installId = installId;
		}
		/// <summary>
		/// A null installId resolves to the current thread's security token, so callers on a
		/// session thread may leave it out.
		/// </summary>
		public static ImageCache Instance(string installId = null) {
			installId = installId ?? SecurityToken.FromThread().InstallId;
			return Instances.TryGetValueOrCreate(installId, () => new ImageCache(installId));
		}
		public static ImageCache Instance(SecurityToken securityToken) {
			return Instance(securityToken.InstallId);
		}

		public static void Preload() {
			FileApiWrapper.Preload();
		}

		public void Clear() {
			_bitmapImageCache.Clear();
		}

		public bool PadExist(ImageCacheSize size, string filename, int padLeft, int padTop, int padRight, int padBottom) { 
			var key = new ImageCacheKey(filename, size, ImageCacheKey.ImageTypes.ImageTypeBitmapImagePadded, padLeft, padTop, padRight, padBottom);
			return _bitmapImageCache.ContainsKey(key);
		}

		/// <summary>
		/// Expects "package#size#name"; e.g. "12#small#logo" parses package 12 and size Small
		/// (case-insensitive) and loads "12#logo". Any other part count, a bad number or an unknown
		/// size yields null, and parse errors are logged.
		/// </summary>
		public ImageSource Uri(string imagePickerName) {
			try {
				string[] split = imagePickerName.Split('#');
				if(split.Length != 3) {
					return null;
				}
				int packageId = int.Parse(split[0]);
				ImageCacheSize imageSize = (ImageCacheSize)Enum.Parse(typeof(ImageCacheSize), split[1], true);
				return Uri(imageSize, packageId + "#" + split[2]);
			}catch(Exception e) {
				LogWrapper.LogException(e, "unable to parse: " + imagePickerName);
				return null;
			}
		}

		public ImageSource Uri(ImageCacheSize size, string fileNameWithoutExtension, string defaultImage = null, byte[] imgData = null) {
			if(fileNameWithoutExtension == null) {
				throw new ArgumentNullException(nameof(fileNameWithoutExtension));
			}
			// A three-part name drops its middle part, so "12#medium#logo" is cached under
			// "12#logo" and matches the two-part name at the same size.
			var split = fileNameWithoutExtension.Split('#');
			if(split.Length == 3) {
				fileNameWithoutExtension = split[0] + "#" + split[2];
			}
			
			ImageCacheKey imgKey = new ImageCacheKey(fileNameWithoutExtension, size, ImageCacheKey.ImageTypes.ImageTypeBitmapImage);
			// On a miss, supplied imgData wins over a FileApiWrapper lookup; the stream factory
			// hands out a new MemoryStream over the same bytes each time the source is read.
			ImageSource retValue = (ImageSource) _bitmapImageCache.TryGetValueOrCreate(imgKey, () => {
				byte[] bitMapData = imgData;
				bitMapData = bitMapData ?? FileApiWrapper.GetImageOrDefault(size, fileNameWithoutExtension, defaultImage);
				if(bitMapData == null) {
					return null;
				}
				ImageSource imageSource = ImageSource.FromStream(() => new MemoryStream(bitMapData));
				_bitmapImageCache.Add(imgKey, imageSource);
				return imageSource;
			});
			// When neither source produced bytes, a separate lookup of defaultImage runs and is
			// cached under its own key.
			if(retValue == null && !string.IsNullOrEmpty(defaultImage)) {
				retValue = Uri(size, defaultImage);
			}
			return retValue;
		}
		public bool UriExist(ImageCacheSize size, string fileNameWithoutExtension) { 
			ImageCacheKey imgKey = new ImageCacheKey(fileNameWithoutExtension, size, ImageCacheKey.ImageTypes.ImageTypeBitmapImage);
			return _bitmapImageCache.ContainsKey(imgKey);
		}
		
		public Image Icon(ImageCacheSize size, string name, byte[] imgData = null) {
			if(string.IsNullOrEmpty(name)) {
				return null;
			}
			ImageCacheKey imgKey = new ImageCacheKey(name, size, ImageCacheKey.ImageTypes.ImageTypeImage);
			Image image = (Image)_bitmapImageCache.TryGetValueOrCreate(imgKey, () => {
				try { 
					ImageSource src = Uri(size, name, null, imgData);
					if(src == null) {
						return null;
					}
					return new Image { Source = src };
				}catch(Exception e) {
					LogWrapper.LogException(e, "unable to get image from cache: " + name);
					return null;
				}
			});
			// The cached Image serves as a template; each call returns a new Image sharing its
			// Source, so every caller gets its own view object.
			if(image != null) {
				return new Image {Source = image.Source};
			}
			return null;
		}
		public bool IconExist(ImageCacheSize size, string name) { 
			ImageCacheKey imgKey = new ImageCacheKey(name, size, ImageCacheKey.ImageTypes.ImageTypeImage);
			return _bitmapImageCache.ContainsKey(imgKey);
		}

		public bool BitmapExist(ImageCacheSize size, string fileNameWithoutExtension) { 
			ImageCacheKey imgKey = new ImageCacheKey(fileNameWithoutExtension, size, ImageCacheKey.ImageTypes.ImageTypeBitmap);
			return _bitmapImageCache.ContainsKey(imgKey);
		}

		public string[] AllImageNames(ImageCacheSize size, int package) {
			return CallableFactory.Call<IImageApi>().AllImageNames(package, size);
		}

		/// <summary>
		/// Small and Medium report the enum's numeric value as both width and height; other sizes
		/// take the given Image's own Width and Height.
		/// </summary>
		public static void GetWidthHeight(Image source, ImageCacheSize size, out double width, out double height) {
			switch(size) {
			case ImageCacheSize.Small:
			case ImageCacheSize.Medium:
				width = height = (int)size;
				break;
			default:
				width = source.Width;
				height = source.Height;
				break;
			}
		}
	}
}
