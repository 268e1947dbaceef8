/*
 * A modal page shows a full-screen camera scanner under a translucent frame, with a cancel button
 * and a flash toggle, and passes on scanned text. Scanning turns on in OnAppearing. It turns off
 * on disappearing or when a result arrives. When a result arrives, the handler runs on the main
 * thread: it stops the scanner, pops the modal page and then raises OnScanResult with the text. A
 * four-row grid places the scanner across every row and stacks the button bar, the shaded bands
 * and the aiming line on top of it.
 */
using System;
using CyroTix.Mobile.Helper.UI;
using CyroTix.MultiLang;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace CyroTix.Mobile.UI.Pages
{
	public class QrCodeScanPage : ContentPage
	{
		public QrCodeScanPage()
		{
			this.Padding = CyroTix.Mobile.Helper.Extensions.Device.OnPlatform(
				new Thickness(0, 20, 0, 0),
				new Thickness(0, 0, 0, 0),
				new Thickness(0, 0, 0, 50));

			_zXingScannerView = new ZXingScannerView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				IsTorchOn = false
			};

			// The scanner may report results off the UI thread, so the work is moved to the main
			// thread. Scanning is switched off before the awaited pop so that no further decodes
			// start. The event fires only after the page has left the stack, and a null result or
			// text arrives as "".
			_zXingScannerView.OnScanResult += result =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					_zXingScannerView.IsScanning = false;
					await Navigation.PopModalAsync();
					OnScanResult?.Invoke(result?.Text ?? "");
				});
			};

			var backBtn = new Button
			{
				HeightRequest = 50,
				Text = LangHelper.T("358#Abbrechen"),
				BackgroundColor = Color.FromHex("#3A9CCE"),
				FontFamily = "Bold",
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				BorderColor = Color.FromHex("#3A9CCE"),
				CornerRadius = 0,
                BorderWidth = 0,
			};
			if (Device.RuntimePlatform == Device.iOS)
			{
				backBtn.Margin = new Thickness(5, 0, 0, 0);
			}

			// Cancel pops the page without raising OnScanResult, so subscribers get nothing when
			// the scan is aborted. The returned task is not awaited.
			backBtn.Clicked += (sender, args) => Navigation.PopModalAsync();


			var flashBtn = new Button
			{
				HeightRequest = 50,
				Text = LangHelper.T("9000#Blitz"),
				BackgroundColor = Color.FromHex("#3A9CCE"),
				FontFamily = "Bold",
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Start,
				BorderColor = Color.FromHex("#3A9CCE"),
				CornerRadius = 0,
                BorderWidth = 0,
			};

			if (Device.RuntimePlatform == Device.iOS)
			{
				flashBtn.Margin = new Thickness(0, 0, 5, 0);
			}

			flashBtn.Clicked += (sender, args) =>
			{
				// The torch state is flipped on each tap, so the same button turns the flash on
				// and off.
				_zXingScannerView.IsTorchOn = !_zXingScannerView.IsTorchOn;
			};

			var topStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromHex("#3A9CCE"),
				Children =
				{
					backBtn,
					flashBtn
				}
			};

			var topSubFrame = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Gray,
				Opacity = 0.7,
				Children =
				{
					new Label
					{
						Text = LangHelper.T("8998#QRCode innerhalb des Rahmens anpassen"),
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
						BackgroundColor = Color.Transparent,
					},
				}
			};

			var middleStackFrame = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				Children =
				{
					new StackLayout
					{
						// A 2-unit-high red bar is centred in the middle row as the aiming line.
						HeightRequest = 2,
						BackgroundColor = Color.Red,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
					}
				}
			};

			var bottomSubFrame = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Gray,
				Opacity = 0.7,
				Children =
				{
					new Label
					{
						Text = LangHelper.T("8999#QRCode im Rahmen halten"),
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
						BackgroundColor = Color.Transparent,
					},
				}
			};


			var grid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				RowSpacing = 0
			};

			// The rows are a 50-unit button bar, a 100-unit shaded band, a star row that takes
			// whatever height remains, and a 100-unit shaded band. For example, a 700-unit-tall
			// grid leaves 700 - 50 - 100 - 100 = 450 for the middle.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Absolute) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Absolute) });
			// The scanner is added first, so it draws beneath the overlay children added after it,
			// which it shares rows with.
			grid.Children.Add(_zXingScannerView);
			grid.Children.Add(topStack);
			grid.Children.Add(topSubFrame);
			grid.Children.Add(middleStackFrame);
			grid.Children.Add(bottomSubFrame);
			Grid.SetRow(_zXingScannerView, 0);
			Grid.SetRowSpan(_zXingScannerView, 4);
			Grid.SetRow(topStack, 0);
			Grid.SetRow(topSubFrame, 1);
			Grid.SetRow(middleStackFrame, 2);
			Grid.SetRow(bottomSubFrame, 3);

			this.Content = grid;
		}


		#region Event



		/// <summary>
		/// Raised once per handled scan result, after the page has been popped. It is never raised
		/// from the cancel button.
		/// </summary>
		public event QrScanResultDelegate OnScanResult;

		#endregion



		#region Fields



		private readonly ZXingScannerView _zXingScannerView;



		#endregion



		#region Override



		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Scanning restarts every time the page becomes visible.
			_zXingScannerView.IsScanning = true;
		}



		protected override void OnDisappearing()
		{
			// Turns the camera scanning off when the page is left by any route, including cancel.
			if (_zXingScannerView.IsScanning)
			{
				_zXingScannerView.IsScanning = false;
			}

			base.OnDisappearing();
		}



		#endregion
	}
}
