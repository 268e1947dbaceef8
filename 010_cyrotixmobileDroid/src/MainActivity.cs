/*
 * Hosts the Xamarin.Forms application on Android and connects platform services to the shared
 * code. OnCreate publishes the activity through the static Instance, sets the platform environment
 * and the barcode scanner, and configures Forms. It then runs the bootstrapper with
 * RegisterPlatformTypes as the callback that fills the Unity container, and loads the shared App.
 * Activity results are routed by request code either to the camera provider or to a callback that
 * HandleOpenDocumentFunctionality stores before it opens the document picker. Permission results
 * are forwarded through the PermissionRequestResult event.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using cyrotix.mobile.Droid.Service;
using CyroTix.Mobile;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Droid.Control;
using CyroTix.Mobile.Droid.Service;
using CyroTix.Mobile.Interface.Helper;
using CyroTix.Mobile.Interface.Media;
using CyroTix.Mobile.Interface.Service;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.UI.Controls.Media;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using ZXing.Mobile;
using System.Diagnostics;
using CyroTix.Mobile.Model.Environment;
using Cyrotix.Mobile.Droid;
using Android.Media;
using CyroTix.Mobile.Interface.Permission;
using CyroTix.Toolkit.FileStore;
using CyroTix.Mobile.UI.Controls.Alert;
using CyroTix.Mobile.Droid.Media;

namespace cyrotix.mobile.Droid
{
  [Activity(Label = "lanrono", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "cyrotix.mobile.Droid.MainActivity", Justification = "MainActivity is required by Xamarin")]
  public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
  {
    protected override void OnCreate(Bundle bundle)
    {
      // Set first because the container's Activity registration and the document picker both reach
      // the running activity through this static field.
      Instance = this;
      // Assigned before any shared code runs, since static initialisers such as the culture lookup
      // in CustomEntryRenderer read RuntimeEnvironment.Platform.
      RuntimeEnvironment.Platform = new DroidPlatform(Assets);
      MobileBarcodeScanner.Initialize(this.Application);
      // The tab and toolbar layouts are set ahead of base.OnCreate, as the Forms app-compat
      // activity expects.
      Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
      Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
      base.OnCreate(bundle);
      Xamarin.Forms.Forms.Init(this, bundle);
      // RegisterPlatformTypes is passed as a callback so the platform implementations are in the
      // container before LoadApplication creates the shared App.
      Bootstrapper.Run(RegisterPlatformTypes);
      LoadApplication(new CyroTix.Mobile.App());

      // On an unhandled exception from either the Android runtime or the managed domain, the
      // loading overlay is hidden so it does not stay on screen; the exception itself is not
      // handled here.
      AndroidEnvironment.UnhandledExceptionRaiser += delegate
      {
        LoadingView.Instance.Hide();
      };

      AppDomain.CurrentDomain.UnhandledException += delegate
      {
        LoadingView.Instance.Hide();
      };
    }

    /// <summary>
    /// Maps shared interfaces to Android implementations. Types registered with
    /// ContainerControlledLifetimeManager resolve to a single instance per container, while
    /// Progress is built anew on each resolve.
    /// </summary>
    private static void RegisterPlatformTypes(Unity.IUnityContainer container)
    {
      // The three named file stores share FileStoreService and differ only in the substore folder,
      // and the first constructor argument is injected as a null string. The name "DefStore"
      // resolves to the "DefCache" folder.
      container.RegisterType<CyroTix.Toolkit.FileStore.IFileStore, FileStoreService>("ImageCache",
        new InjectionConstructor(new InjectionParameter(typeof(string), null), "ImageCache"));
      container.RegisterType<CyroTix.Toolkit.FileStore.IFileStore, FileStoreService>("DefStore",
        new InjectionConstructor(new InjectionParameter(typeof(string), null), "DefCache"));
      container.RegisterType<CyroTix.Toolkit.FileStore.IFileStore, FileStoreService>("ScriptCache",
        new InjectionConstructor(new InjectionParameter(typeof(string), null), "ScriptCache"));


      container.RegisterType<ISQLite, SQLiteService>( new ContainerControlledLifetimeManager());
      container.RegisterType<ITextMeter, TextMeter>(new ContainerControlledLifetimeManager());
      container.RegisterType<IQrCodeScanningService, QrCodeScanningService>(new ContainerControlledLifetimeManager());
      container.RegisterType<ICameraProvider, DroidCameraProvider>(new ContainerControlledLifetimeManager());
      container.RegisterType<IDocumentViewer, DocumentViewerDroid>(new ContainerControlledLifetimeManager());
      
      // Each resolve returns the current MainActivity.Instance, so services get the most recently
      // created activity rather than one captured at registration.
      container.RegisterType<Activity>(new TransientLifetimeManager(), new InjectionFactory((x) => MainActivity.Instance));
      container.RegisterType<IProgress, Progress>(new TransientLifetimeManager());
      container.RegisterType<IMessagingService, MessagingService>(new ContainerControlledLifetimeManager());
      container.RegisterType<IPermissionManager, PermissionManager>(new ContainerControlledLifetimeManager());
    }

    /// <summary>
    /// Request codes 0 and 1 go to DroidCameraProvider's image and video handlers, and 2 goes to
    /// the callback stored by HandleOpenDocumentFunctionality. Any other code is passed only to the
    /// base class.
    /// </summary>
    protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
    {
      base.OnActivityResult(requestCode, resultCode, data);

      switch (requestCode)
      {
        case 0:
          DroidCameraProvider.OnImageResult(resultCode);
          break;

        case 1:
          DroidCameraProvider.OnVideoResult(resultCode, data);
          break;

        case 2:
          OpenDocumentResultHandeler(requestCode, resultCode, data);
          break;
      }
    }

    // Creating Action handeler for open document result
    Action<int, Result, Intent> OpenDocumentResultHandeler;
    /// <summary>
    /// Stores the callback before starting the system document picker with request code 2, so that
    /// OnActivityResult can hand it the result. Any MIME type is allowed, and a second call
    /// replaces the earlier callback.
    /// </summary>
    public void HandleOpenDocumentFunctionality(Action<int, Result, Intent> openDocumentResultHandler)
    {
      OpenDocumentResultHandeler = openDocumentResultHandler;
      Intent intent = new Intent(Intent.ActionOpenDocument);
      intent.AddCategory(Intent.CategoryOpenable);
      intent.SetType("*/*");
      Instance.StartActivityForResult(intent, 2);
    }

    /// <summary>
    /// Only the first grant result is reported, together with every requested permission name. An
    /// empty result array is reported as Denied.
    /// </summary>
    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
    {
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

      if(PermissionRequestResult != null)
        PermissionRequestResult(permissions, grantResults.Length > 0 ? grantResults[0] : Android.Content.PM.Permission.Denied);
    }

    /// <summary>
    /// Raised from OnRequestPermissionsResult with the permissions array and the first grant
    /// status.
    /// </summary>
    public event Action<string[], Android.Content.PM.Permission> PermissionRequestResult;

    /// <summary>
    /// Null until OnCreate has run.
    /// </summary>
    public static MainActivity Instance;
  }
}
