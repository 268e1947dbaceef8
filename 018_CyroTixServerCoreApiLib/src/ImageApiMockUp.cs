/*
 * Implements IImageApi by handing each call to an injected IProxy through FakeInvoke, with the
 * method's name from nameof and its arguments in declaration order in an object array. Reference
 * results are cast and may come back null. Bool and DateTime results are unboxed, so a null from
 * the proxy throws there.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Collection;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Shared.Controls.DrawingContext;
using CyroTix.Toolkit.Serialization;

namespace CyroTix.Server.CoreApi.Lib
{
  public class ImageApiMockUp : IImageApi
  { 
    private readonly IProxy _proxy;

    public ImageApiMockUp(IProxy proxy)
    {
      _proxy = proxy;
    }


    public byte[] ImageInternal(ImageCacheSize size, string fileName, string defaultFilename)
    {
      return (byte[])_proxy.FakeInvoke(nameof(ImageInternal),new object[] { size, fileName, defaultFilename });
    }

    public void CacheAllImages(string installId)
    {
      _proxy.FakeInvoke(nameof(CacheAllImages), new object[] {installId});
    }

    /// <summary>
    /// The proxy must return a ThreadSafeDictionary itself, not just any dictionary, or the cast
    /// fails.
    /// </summary>
    public ThreadSafeDictionary<string, byte[]> GetAllInstallIdImages()
    {
      return (ThreadSafeDictionary<string, byte[]>) _proxy.FakeInvoke(nameof(GetAllInstallIdImages), new object[]{ });
    }

    public byte[] GetInstallIdImage(string fileName)
    {
      // In FileApiWrapper.GetImage this parameter receives a full image key, not a bare file name.
      return (byte[])_proxy.FakeInvoke(nameof(GetInstallIdImage), new object[] { fileName });
      
    }

    public bool ImageExists(ImageCacheSize size, string fileName)
    {
      return (bool)_proxy.FakeInvoke(nameof(ImageExists), new object[] { size, fileName });
    }

    /// <summary>
    /// The FileModification array travels as a single argument inside a one-element object array.
    /// </summary>
    public FileModification[] ImageSync(FileModification[] files)
    {
      return (FileModification[])_proxy.FakeInvoke(nameof(ImageSync), new object[] { files});
    }

    /// <summary>
    /// installId comes first here, unlike Image, which takes no install id and starts with pkgId.
    /// </summary>
    public FileSurrogate[] AllImages(string installId, int pkgId, ImageCacheSize imageSize, bool getEssentialsOnly)
    {
      return (FileSurrogate[])_proxy.FakeInvoke(nameof(AllImages),
          new object[] { installId, pkgId, imageSize, getEssentialsOnly });
    }

    public FileSurrogate Image(int pkgId, ImageCacheSize imageSize, string filename, bool getEssentialsOnly)
    {
      return (FileSurrogate)_proxy.FakeInvoke(nameof(Image),
          new object[] {pkgId, imageSize, filename, getEssentialsOnly});
    }

    public void ImageWrite(int pkgId, ImageCacheSize imageSize, FileSurrogate imageSurrogate)
    {
      _proxy.FakeInvoke(nameof(ImageWrite), new object[] { pkgId, imageSize, imageSurrogate });
    }

    /// <summary>
    /// The new name is appended after the surrogate, in that order.
    /// </summary>
    public void ImageRename(int pkgId, ImageCacheSize imageSize, FileSurrogate imageSurrogate, string newfileName)
    {
      _proxy.FakeInvoke(nameof(ImageRename), new object[] { pkgId, imageSize, imageSurrogate, newfileName });
    }

    public void ImageDelete(int pkgId, ImageCacheSize imageSize, FileSurrogate imageSurrogate)
    {
      _proxy.FakeInvoke(nameof(ImageDelete), new object[] { pkgId, imageSize, imageSurrogate });
    }

    public string[] AllImageNames(int pkgId, ImageCacheSize size)
    {
      
      return (string[]) _proxy.FakeInvoke(nameof(AllImageNames), new object[]{pkgId, size});
    }

    /// <summary>
    /// Both arguments go to the proxy even when null, as in FileApiWrapper's call. A null result
    /// cannot be unboxed to DateTime and throws.
    /// </summary>
    public DateTime GetLastUpdateMark(string installId, List<int> unitTestPackageList)
    {
      return (DateTime) _proxy.FakeInvoke(nameof(GetLastUpdateMark), new object[]{installId, unitTestPackageList});
    }

    public void ResetLastUpdateMark(string installId)
    {
      _proxy.FakeInvoke(nameof(ResetLastUpdateMark), new object[]{installId});
    }

    public byte[] ImageContent(int pkgId, ImageCacheSize size, string fileName)
    {
      return (byte[]) _proxy.FakeInvoke(nameof(ImageContent), new object[]{pkgId, size, fileName});
    }

    public void ClearAllInstallIdImages()
    {
      _proxy.FakeInvoke(nameof(ClearAllInstallIdImages), new object[] {});
    }

    /// <summary>
    /// Any object implementing IReadOnlyDictionary with these key and value types passes the cast.
    /// </summary>
    public IReadOnlyDictionary<ImagePackageSizeKey, bool> PackageImageFolderExists(string installId)
    {
      return (IReadOnlyDictionary<ImagePackageSizeKey, bool>) _proxy.FakeInvoke(nameof(PackageImageFolderExists),
        new object[] {installId});
    }
  }
}
