using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CyroTix.Mobile.Interface.Platform;
using CyroTix.Mobile.Model.Environment;
using CyroTix.MultiLang;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyroTix.Tests.Part009
{
    /// <summary>
    /// Minimal Xamarin.Forms platform for view tests: runs main-thread work inline and reports
    /// the "Test" platform. No Forms.Init is available outside a device.
    /// </summary>
    internal sealed class TestPlatform : IPlatformServices
    {
        /// <summary>
        /// Gate and _set make the setup run once, even when test classes run in parallel.
        /// </summary>
        private static readonly object Gate = new object();
        private static bool _set;

        public static void Ensure()
        {
            lock (Gate)
            {
                if (_set)
                    return;
                // Forms reads Device.PlatformServices when views are created; without it, view
                // constructors fail.
                Device.PlatformServices = new TestPlatform();
                // This must be registered before any Application is created.
                DependencyService.Register<ISystemResourcesProvider, TestSystemResources>();
                // A platform already set is kept, not replaced.
                RuntimeEnvironment.Platform ??= new TestDevicePlatform();
                _set = true;
            }
        }

        /// <summary>
        /// False makes Forms run main-thread work directly on the calling thread.
        /// </summary>
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => "Test";
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        /// <summary>
        /// The action runs at once, so posted UI work has finished when the call returns.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();
        /// <summary>
        /// Animations and timers are unsupported here, so the tests must not start one.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => input.GetHashCode().ToString();
        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Every named font size is 14.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    }

    /// <summary>
    /// The platform's system styles, needed to create an Application; there are none here.
    /// </summary>
    internal sealed class TestSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The app's device services for view tests: only the platform name is known.
    /// </summary>
    internal sealed class TestDevicePlatform : CyroTix.Mobile.Interface.Platform.IPlatform
    {
        public string PlatformName => "Test";
        public string DeviceId => "test-device";
        public Stream Connect(string server, int port) => throw new NotSupportedException();
        public Stream CreateBufferedStream(Stream innerStream, int bufferSize) => throw new NotSupportedException();
        public DeviceOrientations GetOrientation() => throw new NotSupportedException();
        public Thickness GetDevicePadding() => new Thickness(0);
        public void RemoveSecureInformation(string name) => throw new NotSupportedException();
        public void StoreSecureInformation(string name, Dictionary<string, string> values) => throw new NotSupportedException();
        /// <summary>
        /// Nothing is stored, so every lookup finds nothing.
        /// </summary>
        public Dictionary<string, string> RetrieveSecureInformation(string name) => null;
        /// <summary>
        /// Invariant culture keeps formatting independent of the machine.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.InvariantCulture;
        /// <summary>
        /// No language table is read on this platform.
        /// </summary>
        public string[] ReadLangCache(LHLangs lang) => new string[0];
    }
}
