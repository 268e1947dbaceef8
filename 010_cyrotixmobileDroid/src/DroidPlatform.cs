/*
 * Supplies the Android side of the shared platform interface: raw TCP streams, a device culture
 * rebuilt from Android's locale and format settings, screen orientation, the device ID, language
 * strings read from bundled assets, and key-value secrets kept in Xamarin.Auth account storage.
 * Building the culture also changes the calling thread's culture. DeviceId, StoreSecureInformation
 * and RemoveSecureInformation need MainActivity.Instance to be set before they are called. Store,
 * retrieve and remove all build their storage keys the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Android.Content.Res;
using cyrotix.mobile.Droid;
using CyroTix.MultiLang;
using CyroTix.Toolkit.Extension;
using cyrotix.mobile.Droid.Helper;
using CyroTix.Mobile.Interface.Platform;
using Xamarin.Auth;
using Application = Android.App.Application;

namespace Cyrotix.Mobile.Droid
{
    public class DroidPlatform : IPlatform, ILangCacheFactory
    {
        /// <summary>
        /// Opened by ReadLangCache to read the language files from the app's assets.
        /// </summary>
        private readonly AssetManager _assetManger;

        /// <summary>
        /// Prefix for the secure-storage keys, so the name "token" is stored under
        /// "lanronoMobile_token".
        /// </summary>
        private const string AppName = "lanronoMobile";

        public DroidPlatform(AssetManager assetManager)
        {
            _assetManger = assetManager;
        }

        public string PlatformName => "Droid";

        /// <summary>
        /// The constructor connects right away and blocks until it does; only the network stream is
        /// returned, and the TcpClient is not kept here.
        /// </summary>
        public Stream Connect(string server, int port)
        {
            var tcpClient = new TcpClient(server, port);
            return tcpClient.GetStream();
        }

        public Stream CreateBufferedStream(Stream innerStream, int bufferSize)
        {
            return new BufferedStream(innerStream, bufferSize);
        }

        #region Culture
        /// <summary>
        /// Builds a culture from Java's default locale, replaces its currency and short date and
        /// time settings with the device's own, and sets it as both culture and UI culture of the
        /// calling thread.
        /// </summary>
        public System.Globalization.CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            // Java writes locales as "de_DE", while .NET culture names need "de-DE".
            var netLanguage = androidLocale.ToString().Replace("_", "-");
            // this gets called a lot - try/catch can be expensive so consider caching or something
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InstalledUICulture;
            try
            {
                ci = new System.Globalization.CultureInfo(netLanguage);
            }
            catch (Exception ex)
            {
                // On an unknown tag, "de-xx" falls back to "de-DE"; if that culture does not exist
                // either, a writable copy of the installed UI culture is used.
                try
                {
                    ci = new System.Globalization.CultureInfo(netLanguage.Left(2) + "-" + netLanguage.Left(2).ToUpper());
                }
                catch (Exception)
                {
                    // InstalledUICulture is read-only, so it is cloned; otherwise the NumberFormat
                    // and DateTimeFormat assignments below would throw.
                    ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InstalledUICulture.Clone();
                }
            }

            // androidLocale.ToString() gives us the next best match what we want, but still not quite there
            // for instance, androidLocale.ToString() might return "en-US" where Xamarin may want "en_US"
            // so, we'll use the next-best match (i.e. "en-US"), and let Xamarin convert it to "en_US"
            // for us for when it's needed later

            DateTimeUtils.DecimalFormatSymbols.DecimalSeparator = ci.NumberFormat.NumberDecimalSeparator.ToCharArray()[0];
            // Whichever culture was chosen, its currency digits, currency symbol and short date
            // and time patterns come from the device, so a "de-DE" culture still shows dates in
            // the user's device format.
            ci.NumberFormat.CurrencyDecimalDigits = DateTimeUtils.NumberFormat.Currency.DefaultFractionDigits;
            ci.NumberFormat.CurrencySymbol = DateTimeUtils.NumberFormat.Currency.Symbol;
            ci.DateTimeFormat.ShortDatePattern = DateTimeUtils.DatePattern;
            ci.DateTimeFormat.ShortTimePattern = DateTimeUtils.TimePattern;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            return ci;
        }
        #endregion

        public DeviceOrientations GetOrientation()
        {
            // Rotations of 90 and 270 mean the display is turned sideways; 0 and 180 count as
            // portrait.
            var windowsManager = Android.Runtime.Extensions.JavaCast<Android.Views.IWindowManager>(Application.Context.GetSystemService(Application.WindowService));
            switch (windowsManager.DefaultDisplay.Rotation)
            {
                case Android.Views.SurfaceOrientation.Rotation90:
                case Android.Views.SurfaceOrientation.Rotation270:
                    return DeviceOrientations.Landscape;
                default:
                    return DeviceOrientations.Portrait;
            }
        }

        /// <summary>
        /// Reads the Android ID through the main activity's content resolver.
        /// </summary>
        public string DeviceId => Android.Provider.Settings.Secure.GetString(MainActivity.Instance.ContentResolver, Android.Provider.Settings.Secure.AndroidId);

        public Xamarin.Forms.Thickness GetDevicePadding() => new Xamarin.Forms.Thickness(0);

        /// <summary>
        /// Any failure, such as a missing asset for the language or a parse error, gives an empty
        /// array instead of an exception.
        /// </summary>
        public string[] ReadLangCache(LHLangs lang)
        {
            try
            {
                // Files are named "cyrotix.lang.<lang>.txt" in the app assets.
                var filename = string.Format("cyrotix.lang.{0}.txt", LangHelper.ToString(lang));
                var fileData = "";
                using (var sr = new StreamReader(_assetManger.Open(filename)))
                    fileData = sr.ReadToEnd();
                return FileLangCacheFactory.ParseLang(fileData);
            }
            catch (Exception)
            {
                return new string[] { };
            }
        }

        #region Security
        /// <summary>
        /// The account is not deleted: the first matching account's properties are cleared, it is
        /// saved back under the same key, and any exception is swallowed.
        /// </summary>
        public void RemoveSecureInformation(string name)
        {
            try
            {
                // Keys are "lanronoMobile_" plus the name, matching store and retrieve.
                var key = AppName + "_" + name;
                var account = AccountStore.Create().FindAccountsForService(key).FirstOrDefault();
                account?.Properties.Clear();
                AccountStore.Create(MainActivity.Instance).Save(account, key);
            }
            catch {}
        }

        /// <summary>
        /// Saves a new account that holds exactly the given values under the prefixed key.
        /// </summary>
        public void StoreSecureInformation(string name, Dictionary<string, string> values)
        {
            var acc = new Account();
            foreach (var kvp in values)
                acc.Properties.Add(kvp.Key, kvp.Value);
            AccountStore.Create(MainActivity.Instance).Save(acc, AppName + "_" + name);
        }

        /// <summary>
        /// Returns the first matching account's properties, or an empty dictionary when nothing is
        /// stored, so callers never get null.
        /// </summary>
        public Dictionary<string, string> RetrieveSecureInformation(string name)
        {
            return AccountStore.Create().FindAccountsForService(AppName + "_" + name).FirstOrDefault()?.Properties ?? new Dictionary<string, string>();
        }
        #endregion
    }
}
