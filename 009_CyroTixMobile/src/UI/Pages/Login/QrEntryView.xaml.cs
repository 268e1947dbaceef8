/*
 * Login view that signs in by scanning a QR code. Tapping the icon checks camera permission and
 * opens a modal scan page; its result is parsed as a QrCommand, and a Reauth command asks the API
 * service for a new token. A non-null token starts preloading on a background task, after which
 * the home page is shown; any failure writes a message into LoginInfo.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.Alert;
using CyroTix.Mobile.Model;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.QrCode;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Interface.Repository;
using System.Threading.Tasks;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.UI;
using CyroTix.MultiLang;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.UI.Settings;
using Unity;
using CyroTix.Mobile.Helper.Permission;

namespace CyroTix.Mobile.UI.Pages.Login
{
	/// <summary>
	/// Die QR-Eingabemaske
	/// Quelle: Login-Page
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QrEntryView : ContentView
	{
		/// <summary>
		/// Unity-Dependency Injection-Wert
		/// </summary>
		private readonly IApiService _apiService = Bootstrapper.Container.Resolve<IApiService>();

		public Page ContainerPage { get; set; }

		/// <summary>
		/// Feste Buttons
		/// </summary>
		public List<CustomButtonModel> StaticButtons => null;

		public QrEntryView()
		{
			InitializeComponent();

			// Labels Text setzen
			QrLabel.Text = LangHelper.T("8973#Zum Anmelden QR Scannen");
			// Gestureevents zuweisen
			CreateImageTapEvents();
		}

		private void CreateImageTapEvents()
		{
			TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += async (s, e) =>
			{
				await QrLoginClick();
			};
			QrIcon.GestureRecognizers.Add(tapGestureRecognizer);
		}


		/// <summary>
		/// Versucht das Anmelden per QR
		/// </summary>
		private async Task<bool> QrLoginClick()
		{
			await AnimationHelper.AnimatePress(QrIcon);

			try
			{
				var hasCameraAccess = await PermissionManager.CheckPermission(PermissionType.Camera);
				if (!hasCameraAccess)
				{
					return await Task.FromResult(false);
				}

				var scanPage = new QrCodeScanPage();


				scanPage.OnScanResult += (result) =>
				{
					var resString = result;
					// Empty results and unparsable commands are ignored without a message.
					if (string.IsNullOrEmpty(resString)) return;

					// Set before parsing so the failure message can name the server; it stays
					// empty if the error comes first.
					string server = "";
					try
					{
						QrCommand command = QrCommand.Parse(resString);
						if (command == null) return;

						// Command ausführen
						switch (command.Command)
						{
							// Reauth needs five arguments in order: server, end point, install id
							// as a GUID, device name and platform; a missing argument or a bad
							// GUID lands in the catch below.
							case "Reauth":
								// Argumente auslesen
								server = command.Arguments[0];
								string endPoint = command.Arguments[1];
								Guid installId = Guid.Parse(command.Arguments[2]);
								string deviceName = command.Arguments[3];
								string platform = command.Arguments[4];

								// Token lesen
								SecurityToken token = _apiService.ReauthAsync(installId, TokenSource.Mobile, server, endPoint, deviceName, platform);
								// Gültiges Token erhalten = Erfolgreiches Erneut-Anmelden
								bool isLoggedIn = (token != null);

								// A non-null token counts as a login; a failure names the server
								// that was tried.
								if (isLoggedIn == true)
								{
									// Vorladen
									PreloadAndHomePage();
								}
								else
								{
									LoginInfo.Text = UiResource.DisplayMessage.LoginQrCodeFailed + " server: " + server;
								}
								break;

							case "Prefill":
								// nicht zuständig für Login-Qr
								break;

							// Any other command shows the failure message without a server.
							default:
								LoginInfo.Text = UiResource.DisplayMessage.LoginQrCodeFailed;
								break;
						}
					}
					catch (Exception ex)
					{
						LogWrapper.LogException(ex);
						LoginInfo.Text = UiResource.DisplayMessage.LoginQrCodeFailed + " server: " + server;
					}
				};


				// Modales Popup
				await Navigation.PushModalAsync(scanPage, false);
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex);
				LoginInfo.Text = UiResource.DisplayMessage.LoginQrCodeFailed;
			}

			return await Task.FromResult(true);
		}

		/// <summary>
		/// Preload errors are logged and swallowed, so the continuation always shows the home page
		/// and hides the loading view; it runs on the synchronization context current at the call.
		/// </summary>
		private async void PreloadAndHomePage()
		{
			SetLoadingView(true);

			await Task.Run(() =>
			{
				try
				{
					LoadHelper.Preload();
				}
				catch (Exception ex)
				{
					LogWrapper.LogException(ex);
				}
			}).ContinueWith((t) =>
			{
				// Homepage initialisieren
				NavigationHelper.ShowHome(null);
				SetLoadingView(false);
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Zeigt die Ladeanzeige
		/// </summary>
		private void SetLoadingView(bool isLoading)
		{
			if (isLoading)
			{
				string hint = LangHelper.T("8709#Lade Bilder...");
				LoadingView.Instance.Show(hint);
				
			}
			else
			{
				LoadingView.Instance.Hide();
			}
		}
	}
}
