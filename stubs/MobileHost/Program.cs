// Stand-in for the Android head (010 MainActivity.OnCreate): does the host's part in its order,
// then shows the app's pages as text and takes typed commands on standard input.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using CyroTix.Mobile;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Interface.Helper;
using CyroTix.Mobile.Interface.Media;
using CyroTix.Mobile.Interface.Permission;
using CyroTix.Mobile.Interface.Service;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model.Environment;
using cyrotix.mobile.Droid.Service;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Xamarin.Forms;

namespace CyroTix.MobileHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Start(Environment.GetEnvironmentVariable("CYROTIX_MOBILE_HOME")
				?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".cyrotix-mobile"));

			// The lines are read on another thread, the next one once the screen is printed after the last; this thread
			// keeps running what the app posts to it, as the phone's UI thread does, and prints the screen when it changes.
			var running = true;
			string shown = null;
			var prompted = new SemaphoreSlim(0);
			new Thread(() =>
			{
				while (prompted.Wait(Timeout.Infinite))
				{
					var line = Console.ReadLine();
					MainLoop.Post(line == null ? (Action)(() => running = false) : () => { running = Screen.Execute(line); shown = null; });
				}
			}) { IsBackground = true }.Start();
			while (running)
			{
				MainLoop.Pump(TimeSpan.FromMilliseconds(300));
				var screen = Screen.Render();
				if (!running || screen == shown)
					continue;
				var answered = shown == null;
				shown = screen;
				Console.Write(screen);
				Console.Write("> ");
				if (answered)
					prompted.Release();
			}
			MainLoop.Pump(TimeSpan.FromMilliseconds(300));
			return 0;
		}

		/// <summary>
		/// MainActivity.OnCreate's part: this thread becomes the UI thread, the device keeps its files in
		/// <paramref name="folder"/>, and the app starts on its login page.
		/// </summary>
		internal static App Start(string folder)
		{
			// The call table names its interfaces by the assembly names of the original libraries;
			// every part is compiled into the one assembly now.
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
				new AssemblyName(e.Name).Name.StartsWith("cyrotix.", StringComparison.OrdinalIgnoreCase) ? typeof(App).Assembly : null;

			MainLoop.ThreadId = Thread.CurrentThread.ManagedThreadId;
			SynchronizationContext.SetSynchronizationContext(new MainLoopContext());

			RuntimeEnvironment.Platform = new ConsolePlatform(folder);
			// The app keeps its files (SQLite database, caches) in the personal folder; where a machine has none,
			// .NET gives "" and they land in the current directory: the host's folder.
			Environment.CurrentDirectory = folder;
			FormsPlatform.Init();
			DependencyService.Register<IDialogService, ConsoleDialogService>();
			DependencyService.Register<IPhoneDialer, ConsolePhoneDialer>();
			DependencyService.Register<IClipboardService, ConsoleClipboardService>();
			Screen.Init();

			Bootstrapper.Run(RegisterPlatformTypes);
			var app = new App();
			Screen.Show(app);
			app.SendStart();
			return app;
		}

		/// <summary>MainActivity.RegisterPlatformTypes, with 010's own file and database services.</summary>
		private static void RegisterPlatformTypes(IUnityContainer container)
		{
			container.RegisterType<CyroTix.Toolkit.FileStore.IFileStore, FileStoreService>("ImageCache",
				new InjectionConstructor(new InjectionParameter(typeof(string), null), "ImageCache"));
			container.RegisterType<CyroTix.Toolkit.FileStore.IFileStore, FileStoreService>("DefStore",
				new InjectionConstructor(new InjectionParameter(typeof(string), null), "DefCache"));
			container.RegisterType<CyroTix.Toolkit.FileStore.IFileStore, FileStoreService>("ScriptCache",
				new InjectionConstructor(new InjectionParameter(typeof(string), null), "ScriptCache"));

			container.RegisterType<ISQLite, SQLiteService>(new ContainerControlledLifetimeManager());
			container.RegisterType<ITextMeter, ConsoleTextMeter>(new ContainerControlledLifetimeManager());
			container.RegisterType<ICameraProvider, ConsoleCameraProvider>(new ContainerControlledLifetimeManager());
			container.RegisterType<IDocumentViewer, ConsoleDocumentViewer>(new ContainerControlledLifetimeManager());
			container.RegisterType<IProgress, ConsoleProgress>(new TransientLifetimeManager());
			container.RegisterType<IMessagingService, ConsoleMessagingService>(new ContainerControlledLifetimeManager());
			container.RegisterType<IPermissionManager, ConsolePermissionManager>(new ContainerControlledLifetimeManager());
		}
	}

	/// <summary>Async continuations of UI code come back to the console's loop, as they do to a UI thread.</summary>
	internal class MainLoopContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));
		public override SynchronizationContext CreateCopy() => this;
	}
}
