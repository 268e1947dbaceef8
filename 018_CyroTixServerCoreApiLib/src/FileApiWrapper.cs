/*
 * Serves image bytes through a chain of caches: a process-wide dictionary in memory, a per-install
 * file store resolved from Unity under ImageCache that holds .png copies, and finally the server's
 * IImageApi. GetImageOrDefault runs Preload first, which clears both caches and rewrites the
 * updatemark file when the server's last update mark is newer than that file's write time. Outside
 * a client process, requests go straight to the server's ImageInternal. The install id comes from
 * the thread's SecurityToken, so a session must exist on the calling thread.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Shared.Controls.DrawingContext;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.FileStore;
using CyroTix.Toolkit.Util.Performance;
using Unity.Resolution;

namespace CyroTix.Server.CoreApi.Lib
{
  public static class FileApiWrapper
  {
    public const string UpdateMarkFile = "updatemark";
    public const string ImageCacheFileStoreUnity = "ImageCache";

    /// <summary>
    /// Replaced as a whole by ClearImageCache instead of being emptied, and volatile so other
    /// threads read the new instance. Preload treats any key starting with the lower-cased install
    /// id as a sign that the cache is already filled.
    /// </summary>
    private static volatile ThreadSafeDictionary<string, byte[]> _imageCache = new ThreadSafeDictionary<string, byte[]>();

    /// <summary>
    /// Only a false answer from NeedsImageCacheUpdate is reused; while the answer is true, each
    /// call asks the server again.
    /// </summary>
    private static bool? _needsUpdate;

    /// <summary>
    /// A missing updatemark file yields DateTime.MinValue, so an empty store counts as older than
    /// any later server mark.
    /// </summary>
    private static DateTime GetLastUpdateMark()
    {
      SecurityToken.FromThread();

      if (ImageCacheStore().Exists(UpdateMarkFile))
      {
        return ImageCacheStore().GetLastFileWriteDate(UpdateMarkFile);
      }
      return DateTime.MinValue;
    }

   

    private static bool NeedsImageCacheUpdate()
    {
      if (_needsUpdate != null && _needsUpdate == false)
      {
        return _needsUpdate.Value;
      }
      var lastLocal = GetLastUpdateMark();
      var lastServer = CallableFactory.Call<IImageApi>().GetLastUpdateMark(null, null);

      // Example: a local mark of 09:00 and a server mark of 09:05 give true. Equal marks give
      // false, which is then kept for the life of the process.
      var store = lastLocal < lastServer;
      _needsUpdate = store;
      return store;

    }

    /// <summary>
    /// Lookup order: memory, then the local store or the server for the requested size, then the
    /// default name at that size, then the requested name at each other size, and finally the
    /// default name in memory only. Returns null when nothing is found or when any step throws.
    /// </summary>
    public static byte[] GetImageOrDefault(ImageCacheSize size, string fileName, string defaultFileName)
    {
      using (new DebugWatch($"FileApiWrapper.GetImageOrDefault: {size}/{fileName}/{defaultFileName}"))
      {
        try
        {
          var token = SecurityToken.FromThread();
          // make sure package prefix is always there. Installer # always 0 referencing Files within package folder
          if (!fileName.Contains("#")) { fileName = $"0#{fileName}"; }


          Preload();

          // In a non-client process the server resolves the image itself, and none of the caches
          // below are used.
          if (!CallableFactory.IsClient)
          {
            return CallableFactory.Call<IImageApi>().ImageInternal(size, fileName, defaultFileName);
          }

          var imageKey = ImageCacheSizeUtil.ImageKey(token.InstallId, size, fileName);


          if (_imageCache.TryGetValue(imageKey, out var image) && image != null)
          {
            return image;
          }

          var imagePath = $"{ImageCacheSizeUtil.ImageFolder(size)}_{fileName}.png";
          var ret = GetImage(imageKey, size, imagePath);
          if (ret != null) { return ret; }

         
          // The default name is used here exactly as passed; it gets the 0# prefix only at the
          // last fallback.
          var defKey = ImageCacheSizeUtil.ImageKey(token.InstallId, size, defaultFileName); 
          if (_imageCache.TryGetValue(defKey, out image) && image != null) { return image; }


          if (!string.IsNullOrEmpty(defaultFileName))
          {
            var defPath = $"{ImageCacheSizeUtil.ImageFolder(size)}_{defaultFileName}.png";
            ret = GetImage(defKey, size, defPath);
            if (ret != null) { return ret; }
          }
          
          //try other sizes
          foreach (var otherSize in ImageCacheSizeUtil.AllCacheSizes)
          {
            if (otherSize != size)
            {
              // Each other size is tried in AllCacheSizes order, memory first, and the first hit
              // is returned.
              imageKey = ImageCacheSizeUtil.ImageKey(token.InstallId, otherSize, fileName);
              if (_imageCache.TryGetValue(imageKey, out image) && image != null) { return image; }
              
              var otherPath = $"{ImageCacheSizeUtil.ImageFolder(otherSize)}_{fileName}.png";
              ret = GetImage(imageKey, size, otherPath);
              if(ret != null)
              {
                return ret;
              }
            }
          }

          // The last fallback checks memory only, using the prefixed default name and a
          // lower-cased key; nothing is downloaded.
          if (string.IsNullOrEmpty(defaultFileName)) { return null; }
          if (!defaultFileName.Contains("#")) { defaultFileName = $"0#{defaultFileName}"; }
          var defKey2 = ImageCacheSizeUtil.ImageKey(token.InstallId, size, defaultFileName);
          return !_imageCache.TryGetValue(defKey2.ToLower(), out image) ? null : image;

        }
        catch (Exception ex)
        {
          // Any exception, such as one from a missing session or a null fileName, is logged and
          // turned into null.
          LogWrapper.LogException(ex, "unable to GetImageOrDefault");
          return null;
        }
      }
    }

    /// <summary>
    /// Reads imagePath from the local store. If that gives null, it downloads the image by imageKey
    /// and writes it back; when the server returns nothing usable, an empty file is written. An
    /// empty array from the store is recorded as null in memory and returned as null.
    /// </summary>
    private static byte[] GetImage(string imageKey, ImageCacheSize size, string imagePath)
    {
      //does not exist in cache, check local image cache...
      var result = LoadFromLocalImageCache(imagePath);
      if (result == null) //does not exist in local image cache, probably expired
      {          // download byte array from server and save in local cache
        var localimage = CallableFactory.Call<IImageApi>().GetInstallIdImage(imageKey);
        if (localimage != null && localimage.Length > 0)
        {
          result = localimage;
        }              

        //save it to file store even if file is new. It speed up next time
        SaveToLocalImageCache(size, imagePath, result);

      }

      if (result != null && result.Length == 0) { 
        _imageCache[imageKey] = null; //so next time it does not try to retrieve it again and re-create a zero-byte file. 
        return null; }
      return result;
    }

    /// <summary>
    /// Null bytes produce an empty file, so the path exists afterwards. The size argument is not
    /// used.
    /// </summary>
    public static void SaveToLocalImageCache(ImageCacheSize size, string imagePath, byte[] imageBytes)
    {
      using (var stream = ImageCacheStore().LoadFileStreamForWriteAsync(imagePath))
      {
        var watch = new Stopwatch();
        watch.Start();
        if (imageBytes != null) { stream.Write(imageBytes, 0, imageBytes.Length); }
        else
        {
          stream.Write(new byte[0], 0, 0);
        }
      }
    }

    public static byte[] LoadFromLocalImageCache(string imagePath)
    {
      return FileStoreUtil.ReadBinaryFile(ImageCacheStore(), imagePath);
    }

    /// <summary>
    /// Skips the update check when memory already holds a key for this install. Otherwise, if the
    /// server is newer, it empties both caches and writes the current UTC time into updatemark,
    /// whose write time becomes the new local mark.
    /// </summary>
    public static void Preload()
    {
      using (new DebugWatch("FileApiWrapper.Preload"))
      {
        var securityToken = SecurityToken.FromThread();

        // if cached exist do not pre-load, the installid image is loaded on GetInstallIdToken
        if (   _imageCache.Count != 0
            && _imageCache.Keys.Any(k => k.StartsWith(securityToken.InstallId.ToLower()))
           ) return;

        var watch = new Stopwatch();
        watch.Start();
        // compare time from token with time from FileApi


        if (NeedsImageCacheUpdate())
        {
          // Failures while clearing or writing are logged and swallowed. An exception from the
          // update check itself is not caught here.
          try
          {
            ClearImageCache();
            FileStoreUtil.WriteFile(ImageCacheStore(securityToken.InstallId), UpdateMarkFile, Encoding.UTF8,
                                    DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
          }
          catch (Exception exception)
          {
            LogWrapper.LogException(exception, "unable to create local image cache");
          }
        }



        watch.Stop();
      }
    }

    /// <summary>
    /// Swaps in a new dictionary, so code holding the old one keeps its entries, then clears the
    /// current install's store.
    /// </summary>
    public static void ClearImageCache()
    {
      _imageCache = new ThreadSafeDictionary<string, byte[]>();
      ImageCacheStore().ClearStore();
    }

    /// <summary>
    /// Resolves the store registered in Unity as ImageCache, with its installId parameter set to
    /// the given value.
    /// </summary>
    public static IFileStore ImageCacheStore(string installId)
    {
      return UnityBase.Resolve<IFileStore>(ImageCacheFileStoreUnity, new ParameterOverride("installId", installId));
    }
    
    /// <summary>
    /// Takes the install id from the thread's session and throws ArgumentException when there is
    /// none.
    /// </summary>
    public static IFileStore ImageCacheStore()
    {
      var token = SecurityToken.FromThread();
      if (token == null)
      {
        throw new ArgumentException("installid needs to be passed if no session is available");
      }
      return ImageCacheStore( token.InstallId);
    }
  }



 
}
