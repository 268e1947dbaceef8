/*
 * Declares platform-specific services: opening a network stream, buffering streams, reading
 * orientation, device id and padding, named secure key-value storage, and the current culture. It
 * also extends ILangCacheFactory.
 */
using CyroTix.Mobile.Interface.UI;
using CyroTix.MultiLang;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace CyroTix.Mobile.Interface.Platform
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait
    }

    public interface IPlatform : ILangCacheFactory
    {
        string PlatformName { get; }

        Stream Connect(string server, int port);

        Stream CreateBufferedStream(System.IO.Stream innerStream, int bufferSize);

        DeviceOrientations GetOrientation();

        string DeviceId { get; }

        Thickness GetDevicePadding();

        void RemoveSecureInformation(string name);

        /// <summary>
        /// Store, retrieve and remove all use the same name as the key, and the values are held as
        /// a string dictionary.
        /// </summary>
        void StoreSecureInformation(string name, Dictionary<string, string> values);

        Dictionary<string, string> RetrieveSecureInformation(string name);

        CultureInfo GetCurrentCultureInfo();
    }
}
