// Stand-in for what Xamarin.Forms' Android platform sets up in Forms.Init (platform services,
// device info, system resources): no native views, a main thread that is the console's loop.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyroTix.MobileHost
{
	/// <summary>
	/// The UI thread: actions posted from any thread run on the thread that calls <see cref="Pump"/>.
	/// </summary>
	internal static class MainLoop
	{
		private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
		/// <summary>Set by the start to its own thread.</summary>
		internal static int ThreadId;

		public static void Post(Action action) => Queue.Add(action);

		/// <summary>Runs the posted actions until the queue stays empty for <paramref name="quiet"/>.</summary>
		public static void Pump(TimeSpan quiet)
		{
			while (Queue.TryTake(out var action, quiet))
			{
				try { action(); }
				catch (Exception e) { Console.WriteLine("! " + e.GetType().Name + ": " + e.Message); }
			}
		}
	}

	internal class ConsolePlatformServices : IPlatformServices
	{
		public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != MainLoop.ThreadId;
		public string RuntimePlatform => Device.Android;
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);
		public Ticker CreateTicker() => new ConsoleTicker();
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
		public string GetHash(string input) => GetMD5Hash(input);

		public string GetMD5Hash(string input)
		{
			var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
			return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
		}

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 12;
				case NamedSize.Large: return 22;
				default: return 14;
			}
		}

		public Color GetNamedColor(string name) => Color.Default;

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			using (var client = new HttpClient())
				return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
		}

		/// <summary>
		/// This stub throws NotSupportedException, unlike Forms on Android, which returns the app's
		/// isolated storage.
		/// </summary>
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

		public void OpenUriAction(Uri uri) => Console.WriteLine("(open " + uri + ")");

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => MainLoop.Post(() =>
			{
				if (!callback())
					timer.Dispose();
			}), null, interval, interval);
		}

		public void QuitApplication() => Environment.Exit(0);

		/// <summary>
		/// Every view measures 0 by 0 in this stub, unlike Forms on Android, which measures the
		/// native view.
		/// </summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
			=> new SizeRequest(new Size(0, 0));
	}

	internal class ConsoleTicker : Ticker
	{
		private Timer _timer;
		protected override void EnableTimer() => _timer = new Timer(_ => MainLoop.Post(() => SendSignals()), null, 16, 16);
		protected override void DisableTimer() => _timer?.Dispose();
	}

	internal class ConsoleDeviceInfo : DeviceInfo
	{
		public override Size PixelScreenSize => new Size(1080, 1920);
		public override Size ScaledScreenSize => new Size(360, 640);
		public override double ScalingFactor => 3;
	}

	internal class ConsoleResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			var resources = new ResourceDictionary();
			foreach (var key in new[] { Device.Styles.BodyStyleKey, Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey,
				Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
				resources[key] = new Style(typeof(Label));
			return resources;
		}
	}

	internal static class FormsPlatform
	{
		/// <summary>What Forms.Init does on a device.</summary>
		public static void Init()
		{
			Device.PlatformServices = new ConsolePlatformServices();
			Device.Info = new ConsoleDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, ConsoleResourcesProvider>();
		}
	}
}
