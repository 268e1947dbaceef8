/*
 * A login form that takes a user id, password, server address, install id and client number,
 * authenticates through IApiService and, on success, stores the entered values as the latest used
 * ones through IUserManager, then preloads data and opens the home page. The constructor fills the
 * fields from the stored latest values, wires the tap and clear handlers, and tries a
 * reauthentication so that a remembered session can skip manual entry. A client number of 0 (empty
 * or not numeric) makes OnLoginClick fetch the server's client list. Several entries open a
 * selection overlay that feeds _mandantId to OnClientCheckClick, while a single entry is used at
 * once. Each field opens a history dropdown on focus, filtered by prefix as its text changes.
 */
using CyroTix.DBLayer.Traditional;
using CyroTix.DBLayer.Traditional.Update;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Mobile.Entity;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.Auth;
using CyroTix.Mobile.Interface.Repository;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.Alert;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib.Exceptions;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.VfmApi.Lib.Client;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Pages.Login
{
	public partial class ManualEntryView : ContentView
	{
		/// <summary>
		/// Both services are resolved from the container while fields are initialised, so the
		/// container must be configured before this view is constructed.
		/// </summary>
		private readonly IUserManager _userManager = Dependency.Bootstrapper.Container.Resolve<IUserManager>();
		private readonly IApiService _apiService = Dependency.Bootstrapper.Container.Resolve<IApiService>();

		/// <summary>
		/// Client id text of the tapped list cell. Null means nothing is selected, which
		/// OnClientCheckClick answers with a warning alert instead of a login. OnMandantCancelClick
		/// resets it.
		/// </summary>
		private string _mandantId;
		/// <summary>
		/// Kept so the next tap can reset the old highlight to white before the new cell is
		/// coloured.
		/// </summary>
		private MandantListCell _pervSelectedCell;

		/// <summary>
		/// Clear buttons built by AddDeleteButtons, one per input row.
		/// </summary>
		private InputGroupButton DeleteImgUserLogin;
		private InputGroupButton DeleteUserPassword;
		private InputGroupButton DeleteServerAddress;
		private InputGroupButton DeleteInstallId;
		private InputGroupButton DeleteClientNumber;

		public Page ContainerPage { get; set; }

		public List<CustomButtonModel> StaticButtons => null;

		public ManualEntryView()
		{
			InitializeComponent();

			VerticalOptions = LayoutOptions.FillAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;

			// The show/hide icon is visible only while the password field holds text.
			UserPassword.TextChanged += (sender, args) => ShowHideUserPasswordIcon.IsVisible = !string.IsNullOrEmpty(UserPassword.Text);
			UserPassword.BorderThickness = 0;

			InnerPasswordFieldStack.Margin = Device.RuntimePlatform == Device.Android ? new Thickness(0) : new Thickness(1);

			UserLogin.Placeholder = LangHelper.T("8777#Benutzer-Id eingeben");
			ServerAddress.Placeholder = LangHelper.T("8778#Serveradresse eingeben");
			InstallId.Placeholder = LangHelper.T("8779#Install-Id eingeben");
			ClientNumber.Placeholder = LangHelper.T("8780#Mandantennumer eingeben");
			MandantStackHeader.Text = LangHelper.T("8781#Mandantenliste");
			MandantActionInfo.Text = LangHelper.T("8782#Zur Authentifizierung wählen Sie einen Mandaten von der Liste aus.");
			RememberLabel.Text = LangHelper.T("8974#Angemeldet bleiben");
			LabelCompact.Text = LangHelper.T("9848#Compact");
			LoginButton.Text = LangHelper.T("3296#Anmelden");
			AppInfo.Text = $"Contoso®, {DateTime.Now.Year}, Version: " + CyroTix.Toolkit.Util.Util.GetProductVersion();

			// BindLoginAutocompleteData sets SwitchCompact from the stored login, so it runs
			// before the reauthentication below can lead to navigation.
			SetRememberMeWidthRequest();
			SetLogInButtonTextSize();
			CreateImageTapEvents();
			AddDeleteButtons();
			BindLoginAutocompleteData();
			HandleCompactLabelTouch();
			HandleRememberMeLabelTouch();

			try
			{
				// A non-null result counts as a remembered session. The checkbox is ticked, the
				// password field gets fixed mask text, and preload plus navigation start without
				// user input. Any exception is only logged, and the form stays usable for manual
				// entry.
				var securityToken = _apiService.ReauthAsync();
				if (securityToken != null)
				{
					RememberMeCheckbox.IsChecked = true;
					UserPassword.Text = "xxxxxxxx";
					PreloadAndHomePage();
				}
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, "Ctor: " + nameof(ManualEntryView));
			}
		}

		/// <summary>
		/// Tapping the label toggles the switch, so the label works as part of the switch's touch
		/// target.
		/// </summary>
		private void HandleCompactLabelTouch()
		{
			var x = new TapGestureRecognizer();
			x.Tapped += (s, e) => SwitchCompact.IsChecked = !SwitchCompact.IsChecked;
			LabelCompact.GestureRecognizers.Add(x);
		}

		private void HandleRememberMeLabelTouch()
		{
			var x = new TapGestureRecognizer();
			x.Tapped += (s, e) => RememberMeCheckbox.IsChecked = !RememberMeCheckbox.IsChecked;
			RememberLabel.GestureRecognizers.Add(x);
		}

		/// <summary>
		/// A fixed width of 100 is set only on iOS and Android. Other platforms keep the layout's
		/// own width.
		/// </summary>
		private void SetRememberMeWidthRequest()
		{
			if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
				RememberLabel.WidthRequest = 100.0;
		}

		private void SetLogInButtonTextSize()
		{
			if (Device.RuntimePlatform == Device.iOS)
				LoginButton.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
		}

		/// <summary>
		/// The previous highlight is cleared first, then the tapped cell becomes the stored
		/// selection and is highlighted. The 30 ms delay comes after all state changes, so nothing
		/// depends on it.
		/// </summary>
		private async void MandantItemCellTapped(object sender, EventArgs e)
		{
			if (_pervSelectedCell != null)
				_pervSelectedCell.BackgroundColor = Color.White;

			// If the tap parameter is not a MandantListCell, cell is null. The old highlight has
			// already been removed, but _mandantId keeps its previous value.
			var cell = (e as TappedEventArgs)?.Parameter as MandantListCell;

			if (cell != null)
			{
				_mandantId = cell.MandantId;

				MandantList.SelectedItem = cell;
				_pervSelectedCell = cell;
				cell.BackgroundColor = Color.FromHex("#99C9EF");

				await Task.Delay(30);
			}
		}

		/// <summary>
		/// The tables are created before any lookup so that the first run on an empty database
		/// returns nothing instead of failing. Missing values become empty text, and the compact
		/// switch then defaults to on.
		/// </summary>
		private void BindLoginAutocompleteData()
		{
			try
			{
				_userManager.CreateTablesIfNotExists();
				var latestLogin = _userManager.GetLatestUsedUserLogin();
				UserLogin.Text = latestLogin?.Login ?? string.Empty;
				SwitchCompact.IsChecked = latestLogin?.IsCompact ?? true;

				var latestServerAddress = _userManager.GetLatestUsedServerAddress();
				ServerAddress.Text = latestServerAddress?.Address ?? string.Empty;

				var latestInstallId = _userManager.GetLatestUsedInstallId();
				InstallId.Text = latestInstallId?.Id ?? string.Empty;

				var latestClientNumber = _userManager.GetLatestUsedClientNumber();
				ClientNumber.Text = latestClientNumber?.Number ?? string.Empty;
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, "Method: " + nameof(BindLoginAutocompleteData));
			}
		}

		/// <summary>
		/// Called only after a successful authentication. RefreshLatestUsedData runs first, then
		/// each of the four values is inserted when unknown or updated when known, always with
		/// IsLatestUsed set. Only the login update also stamps LastAccessDate. An exception is
		/// logged and skips the steps after it.
		/// </summary>
		private void InsertDataToLocal(string username, string serverAddress, string installId, string clientId)
		{
			try
			{
				_userManager.RefreshLatestUsedData();

				if (!_userManager.IsLoginUserExists(username))
				{
					_userManager.InsertUserLogin(new UserLogin
					{
						Login = username,
						IsLatestUsed = true,
						IsCompact = SwitchCompact.IsChecked
					});
				}
				else
				{
					_userManager.UpdateUserLogin(new UserLogin
					{
						Login = username,
						IsLatestUsed = true,
						IsCompact = SwitchCompact.IsChecked,
						LastAccessDate = DateTime.Now
					});
				}

				if (!_userManager.IsServerAddressExists(serverAddress))
				{
					_userManager.InsertServerAddress(new ServerAddress
					{
						Address = serverAddress,
						IsLatestUsed = true
					});
				}
				else
				{
					_userManager.UpdateServerAddress(new ServerAddress
					{
						Address = serverAddress,
						IsLatestUsed = true
					});
				}

				if (!_userManager.IsInstallIdExists(installId))
				{
					_userManager.InsertInstallId(new InstallId
					{
						Id = installId,
						IsLatestUsed = true
					});
				}
				else
				{
					_userManager.UpdateInstallId(new InstallId
					{
						Id = installId,
						IsLatestUsed = true
					});
				}

				if (!_userManager.IsClientNumberExists(clientId))
				{
					_userManager.InsertClientNumber(new ClientNumber
					{
						Number = clientId,
						IsLatestUsed = true
					});
				}
				else
				{
					_userManager.UpdateClientNumber(new ClientNumber
					{
						Number = clientId,
						IsLatestUsed = true
					});
				}
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, "Method: " + nameof(InsertDataToLocal));
			}
		}

		/// <summary>
		/// Only the overlay's cancel and confirm images get tap handlers here. The clear buttons
		/// get theirs in AddDeleteButtons.
		/// </summary>
		private void CreateImageTapEvents()
		{
			var mandantCancelTapRecognizer = new TapGestureRecognizer();
			mandantCancelTapRecognizer.Tapped += OnMandantCancelClick;
			MandantCancel.GestureRecognizers.Add(mandantCancelTapRecognizer);

			var mandantCheck = new TapGestureRecognizer();
			mandantCheck.Tapped += OnClientCheckClick;
			MandantCheck.GestureRecognizers.Add(mandantCheck);
		}

		/// <summary>
		/// Each clear button goes into column 2, row 0 of its row grid, next to the entry field.
		/// </summary>
		private void AddDeleteButtons()
		{
			// User Login
			DeleteImgUserLogin = new InputGroupButton("×", OnUserLoginDelClick);
			StackUserLogin.Children.Add(DeleteImgUserLogin, 2, 0);

			// User Password
			DeleteUserPassword = new InputGroupButton("×", OnUserPasswordDelClick);
			StackUserPassword.Children.Add(DeleteUserPassword, 2, 0);

			// Server Address
			DeleteServerAddress = new InputGroupButton("×", OnServerAddressDelClick);
			StackServerAddress.Children.Add(DeleteServerAddress, 2, 0);

			// Install Id
			DeleteInstallId = new InputGroupButton("×", OnInstallIdDelClick);
			StackInstallId.Children.Add(DeleteInstallId, 2, 0);

			// Client Number
			DeleteClientNumber = new InputGroupButton("×", OnClientNumberDelClick);
			StackClientNumber.Children.Add(DeleteClientNumber, 2, 0);
		}

		/// <summary>
		/// Confirms the client chosen in the overlay. Unlike OnLoginClick, this runs on the UI
		/// thread and authenticates with an explicit client id. On success the values are stored
		/// and navigation starts. On failure the overlay is hidden and the message is shown.
		/// </summary>
		private async void OnClientCheckClick(object sender, EventArgs e)
		{
			await AnimationHelper.AnimatePress(sender);

			if (_mandantId != null)
			{
				string userName = UserLogin.Text;
				string password = UserPassword.Text ?? "";
				string server = ServerAddress.Text;
				string installid = InstallId.Text;

				LoadingView.Instance.Show(LangHelper.T("8234#Verbinde mit lanrono Server '{0}'", server) + " ...");

				try
				{
					// The session held by the current thread's token is closed before
					// authenticating again for the selected client.
					var securityToken = SecurityToken.FromThread();
					if (securityToken != null)
					{
						CallableFactory.Call<ZalneVio.Common.RightContext.IRightsApiExtended>()
							.CloseSession(securityToken.Secret);
					}

					// int.Parse throws on text that is not numeric. The catch below then shows the
					// failure message.
					int clientId = int.Parse(_mandantId);

					var authenticateAsync = await _apiService.AuthenticateAsync(userName, password, server, installid,
						clientId, SwitchCompact.IsChecked);
					if (authenticateAsync != null)
					{
						InsertDataToLocal(userName, server, installid, clientId.ToString());
						PreloadAndHomePage();
					}
					else
					{
						MandantStack.IsVisible = false;
						LoginInfo.Text = UiResource.DisplayMessage.LoginFailed;

						SetLoadingView(false);
					}
				}
				catch (Exception ex)
				{
					LogWrapper.LogException(ex, "Method: " + nameof(OnClientCheckClick));
					MandantStack.IsVisible = false;
					LoginInfo.Text = ExceptionHelper.GetDisplayMessage(ex) ?? UiResource.DisplayMessage.LoginFailed;
					SetLoadingView(false);
				}
			}
			else
			{
				if (ContainerPage != null)
					AlertHelper.DisplayAlert(ContainerPage, UiResource.DisplayMessage.AlertWarningTitle,
						UiResource.DisplayMessage.LoginPleaseSelectClientNumber, null,
						UiResource.DisplayMessage.AlertCancelText);
			}
		}

		/// <summary>
		/// Undoes BindClient: it hides the overlay and its cover, re-enables the inputs, drops the
		/// selection and shows the failure text.
		/// </summary>
		private async void OnMandantCancelClick(object sender, EventArgs e)
		{
			await AnimationHelper.AnimatePress(sender);

			MandantStack.IsVisible = false;
			BaseStackCover.IsVisible = false;

			SetLoginControlsAccess(true);

			_mandantId = null;
			MandantList.SelectedItem = null;

			LoginInfo.Text = LangHelper.T("8726#Anmeldung fehlgeschlagen.");
		}

		/// <summary>
		/// The three handlers that animate the press first clear their field only after the
		/// animation finishes. The user login and password clear handlers skip the animation.
		/// </summary>
		private async void OnClientNumberDelClick(object sender, EventArgs e)
		{
			await AnimationHelper.AnimatePress(sender);

			ClientNumber.Text = "";
		}

		private async void OnInstallIdDelClick(object sender, EventArgs e)
		{
			await AnimationHelper.AnimatePress(sender);

			InstallId.Text = "";
		}

		private async void OnServerAddressDelClick(object sender, EventArgs e)
		{
			await AnimationHelper.AnimatePress(sender);

			ServerAddress.Text = "";
		}

		private void OnUserLoginDelClick(object sender, EventArgs e)
		{
			UserLogin.Text = "";
		}

		private void OnUserPasswordDelClick(object sender, EventArgs e)
		{
			UserPassword.Text = "";
		}

		/// <summary>
		/// The main login path. Authentication runs on a pool thread, and every UI change is
		/// marshalled with BeginInvokeOnMainThread.
		/// </summary>
		private async void OnLoginClick(object sender, EventArgs e)
		{
			await AnimationHelper.AnimatePress((View)sender, UiConst.LoginBarBackgroundColor, UiConst.LoginBarBackgroundColor, 1.1);

			string userName = UserLogin.Text;
			string password = UserPassword.Text ?? "";
			string server = ServerAddress.Text;
			string installid = InstallId.Text;
			int clientId;
			// TryParse leaves 0 on failure. For example, " 12 " gives 12, while "" or "abc" gives
			// 0, which selects the client-list branch below.
			int.TryParse(ClientNumber.Text.Trim(), out clientId);

			LoadingView.Instance.Show(LangHelper.T("8234#Verbinde mit lanrono Server '{0}'", server) + " ...");

			await Task.Run(async () =>
			{
				try
				{
					var authResult = await _apiService.AuthenticateAsync(userName, password, server, installid, clientId,
						SwitchCompact.IsChecked);
					// A null result fails at once only when a client number was given. With client
					// 0 the flow continues to fetch the client list.
					if (authResult == null && clientId != 0)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							LoginInfo.Text = UiResource.DisplayMessage.LoginFailed;
							SetLoadingView(false);
						});
						return;
					}

					// Exceptions thrown inside this main-thread block are caught by its own catch,
					// not by the outer one.
					Device.BeginInvokeOnMainThread(async () =>
					{
						try
						{
							InsertDataToLocal(userName, server, installid, clientId.ToString());

							if (clientId == 0)
							{
								var clientContexts = await _apiService.RetrieveClientContextList(userName, password, server, installid, clientId);

								// With three contexts the overlay opens and the login waits for
								// OnClientCheckClick. With exactly one, its ClientId replaces 0
								// and authentication repeats. With none, the empty-client message
								// is shown.
								if (clientContexts.Count > 1)
								{
									SetLoadingView(false);
									BindClient(clientContexts);
								}
								else if (clientContexts.Count == 1)
								{
									var securityToken = SecurityToken.FromThread();
									if (securityToken != null)
									{
										CallableFactory.Call<ZalneVio.Common.RightContext.IRightsApiExtended>()
											.CloseSession(securityToken.Secret);
									}

									clientId = clientContexts[0].ClientId;

									var authenticateAsync = await _apiService.AuthenticateAsync(userName, password, server, installid, clientId, SwitchCompact.IsChecked);
									if (authenticateAsync != null)
									{
										// When "remember me" is ticked, a reauth ticket is
										// requested with the password. A non-empty ticket shows
										// LoginAutoFailed and stops before navigation.
										if (RememberMeCheckbox.IsChecked)
										{
											var ticket = await _apiService.CreateReauthTicket(password);
											if (!string.IsNullOrEmpty(ticket))
											{
												LoginInfo.Text = UiResource.DisplayMessage.LoginAutoFailed;
												SetLoadingView(false);
												return;
											}
										}

										PreloadAndHomePage();
									}
									else
									{
										LoginInfo.Text = UiResource.DisplayMessage.LoginFailed;
										SetLoadingView(false);
									}
								}
								else
								{
									LoginInfo.Text = UiResource.DisplayMessage.LoginClientNumberEmpty;
									SetLoadingView(false);
								}
							}
							else
							{
								// Same ticket step for a login with an explicit client number.
								if (RememberMeCheckbox.IsChecked)
								{
									var ticket = await _apiService.CreateReauthTicket(password);
									if (!string.IsNullOrEmpty(ticket))
									{
										LoginInfo.Text = UiResource.DisplayMessage.LoginAutoFailed;
										SetLoadingView(false);
										return;
									}
								}

								PreloadAndHomePage();
							}
						}
						catch (Exception ex)
						{
							LoginInfo.Text = ExceptionHelper.GetDisplayMessage(ex) ?? UiResource.DisplayMessage.SomethingWentWrong;
							SetLoadingView(false);
							LogWrapper.LogException(ex, "Method: " + nameof(OnLoginClick));
						}
					});
				}
				catch (Exception ex)
				{
					// Catches failures of the first AuthenticateAsync call. Each of the three
					// known cases sets LoginInfo on the main thread.
					LogWrapper.LogException(ex, "Method: " + nameof(OnLoginClick));
					SetLoadingView(false);

					if (ex is InstallIdUpdateException)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							LoginInfo.Text = LangHelper.T("5856#Ihre Datenwelt hat eine niedrigere Version als ihr lanronoServer bitte führen Sie das Update im DataManagement aus.") ?? UiResource.DisplayMessage.LoginFailed;
						});
					}
					else if (ex is PwExpiredException)
					{
						// For an expired password, the message is shown for 2 seconds, then a
						// modal password-change page is pushed. The message and password are
						// cleared once the push completes.
						Device.BeginInvokeOnMainThread(async () =>
						{
							LoginInfo.Text = ex.Message;

							await Task.Delay(2000);

							var navigation = NavigationHelper.App.MainPage.Navigation;
							await navigation.PushModalAsync(new ChangePasswordPage(userName, clientId, installid, navigation));

							LoginInfo.Text = string.Empty;
							UserPassword.Text = string.Empty;
						});
					}
					else
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							LoginInfo.Text = ExceptionHelper.GetDisplayMessage(ex) ?? UiResource.DisplayMessage.LoginFailed;
						});
					}
				}
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Static, so it is shared by all instances. On UWP the first focus of the user login field
		/// in the process is cancelled, and later focuses behave normally.
		/// </summary>
		private static bool _firstLoad = true;
		private void UserLogin_OnFocused(object sender, FocusEventArgs e)
		{
			if (Device.RuntimePlatform == Device.UWP)
			{
				if (_firstLoad)
				{
					UserLogin.Unfocus();
					_firstLoad = false;
					return;
				}
			}

			// The dropdown opens only when the last filter produced entries. It is then refiltered
			// with the current text.
			if (UserLoginHistoryList.ItemsSource.Count() <= 0) return;

			UserLoginHistoryListParent.IsVisible = true;
			BindUserLoginAutocompleteData(UserLogin.Text);
		}

		private void UserLogin_OnUnfocused(object sender, FocusEventArgs e)
		{
			UserLoginHistoryListParent.IsVisible = false;
		}

		private void ServerAddress_OnFocused(object sender, FocusEventArgs e)
		{
			if (ServerAddressHistoryList.ItemsSource.Count() > 0)
			{
				ServerAddressHistoryListParent.IsVisible = true;
				BindServerAddressAutocompleteData(ServerAddress.Text);
			}
		}

		private void ServerAddress_OnUnfocused(object sender, FocusEventArgs e)
		{
			ServerAddressHistoryListParent.IsVisible = false;
		}

		private void InstallId_OnFocused(object sender, FocusEventArgs e)
		{
			if (InstallIdHistoryList.ItemsSource.Count() > 0)
			{
				InstallIdHistoryListParent.IsVisible = true;
				BindInstallIdAutocompleteData(InstallId.Text);
			}
		}

		private void InstallId_OnUnfocused(object sender, FocusEventArgs e)
		{
			InstallIdHistoryListParent.IsVisible = false;
		}

		private void ClientNumber_OnFocused(object sender, FocusEventArgs e)
		{
			if (ClientNumberHistoryList.ItemsSource.Count() > 0)
			{
				ClientNumberHistoryListParent.IsVisible = true;
				BindClientNumberAutocompleteData(ClientNumber.Text);
			}
		}

		private void ClientNumber_OnUnfocused(object sender, FocusEventArgs e)
		{
			ClientNumberHistoryListParent.IsVisible = false;
		}

		/// <summary>
		/// The tapped entry's ToString text becomes the field value, and the dropdown closes. The
		/// server, install id and client number lists behave the same way.
		/// </summary>
		private void UserLoginHistoryList_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			UserLogin.Text = e.Item.ToString();
			UserLoginHistoryListParent.IsVisible = false;
		}

		private void ServerAddressHistoryList_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			ServerAddress.Text = e.Item.ToString();
			ServerAddressHistoryListParent.IsVisible = false;
		}

		private void InstallIdHistoryList_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			InstallId.Text = e.Item.ToString();
			InstallIdHistoryListParent.IsVisible = false;
		}

		private void ClientNumberHistoryList_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			ClientNumber.Text = e.Item.ToString();
			ClientNumberHistoryListParent.IsVisible = false;
		}

		/// <summary>
		/// Prefix lookup in local history. On failure the fixed English message replaces LoginInfo,
		/// and the list keeps its previous source.
		/// </summary>
		private void BindUserLoginAutocompleteData(string startsWith = "")
		{
			try
			{
				UserLoginHistoryList.ItemsSource = _userManager.GetLoginStartsWith(startsWith);
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, "Method: " + nameof(BindUserLoginAutocompleteData));
				LoginInfo.Text = "Something went wrong, please try again later.";
			}
		}

		private void BindServerAddressAutocompleteData(string startsWith = "")
		{
			try
			{
				ServerAddressHistoryList.ItemsSource = _userManager.GetServerAddressStartsWith(startsWith);
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, "Method: " + nameof(BindServerAddressAutocompleteData));
				LoginInfo.Text = "Something went wrong, please try again later.";
			}
		}

		private void BindInstallIdAutocompleteData(string startsWith = "")
		{
			try
			{
				InstallIdHistoryList.ItemsSource = _userManager.GetInstallIdStartsWith(startsWith);
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, "Method: " + nameof(BindInstallIdAutocompleteData));
				LoginInfo.Text = "Something went wrong, please try again later.";
			}
		}

		private void BindClientNumberAutocompleteData(string startsWith = "")
		{
			try
			{
				ClientNumberHistoryList.ItemsSource = _userManager.GetClientNumberStartsWith(startsWith);
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, "Method: " + nameof(BindClientNumberAutocompleteData));
				LoginInfo.Text = "Something went wrong, please try again later.";
			}
		}

		/// <summary>
		/// Every text change refilters the matching history list, including changes made in code
		/// such as BindLoginAutocompleteData.
		/// </summary>
		private void UserLogin_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			BindUserLoginAutocompleteData(UserLogin.Text);
		}

		private void ServerAddress_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			BindServerAddressAutocompleteData(ServerAddress.Text);
		}

		private void InstallId_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			BindInstallIdAutocompleteData(InstallId.Text);
		}

		private void ClientNumber_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			BindClientNumberAutocompleteData(ClientNumber.Text);
		}

		/// <summary>
		/// True shows the shared LoadingView with a fixed message, and false hides it, whatever
		/// message another caller showed.
		/// </summary>
		private void SetLoadingView(bool isLoading)
		{
			if (isLoading)
			{
				var loadingMessage = LangHelper.T("8709#Lade Bilder...");
				LoadingView.Instance.Show(loadingMessage);
			}
			else
			{
				LoadingView.Instance.Hide();
			}
		}

		/// <summary>
		/// Locks the inputs, shows the overlay and lists the clients sorted by ClientId, so ids 7
		/// and 2 appear as 2, then 7.
		/// </summary>
		private void BindClient(IEnumerable<ClientContext> mandantLists)
		{
			SetLoginControlsAccess(false);

			MandantStack.IsVisible = true;
			BaseStackCover.IsVisible = true;

			MandantList.ItemsSource = mandantLists.OrderBy(x => x.ClientId).Select(m => new MandantListCell
			{
				MandantId = m.ClientId.ToString(),
				MandantName = m.ClientName
			});
		}

		/// <summary>
		/// The login button is switched together with the fields so that no second login can start
		/// while the overlay is open.
		/// </summary>
		private void SetLoginControlsAccess(bool isEnable)
		{
			UserLogin.IsEnabled = isEnable;
			UserPassword.IsEnabled = isEnable;
			ServerAddress.IsEnabled = isEnable;
			InstallId.IsEnabled = isEnable;
			ClientNumber.IsEnabled = isEnable;
			LoginButton.IsEnabled = isEnable;
		}

		/// <summary>
		/// Preload errors are logged and swallowed, so navigation to home and hiding the loader
		/// happen either way. The continuation runs on the synchronization context captured at the
		/// call.
		/// </summary>
		private async void PreloadAndHomePage()
		{
			await Task.Run(() =>
			{
				try
				{
					LoadHelper.Preload();
				}
				catch (Exception ex)
				{
					LogWrapper.LogException(ex, "Method: " + nameof(PreloadAndHomePage));
				}
			}).ContinueWith(t =>
			{
				NavigationHelper.ShowHome(null);
				SetLoadingView(false);
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}
	}
}
