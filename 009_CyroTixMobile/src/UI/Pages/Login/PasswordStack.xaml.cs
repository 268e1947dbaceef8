/*
 * Labelled password entry whose LabelText and Password bind two-way, with Password starting as an
 * empty string. The show/hide icon appears only while the entry holds text, and the inner stack
 * gets no margin on Android and one unit elsewhere.
 */
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.MultiLang;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Pages.Login
{
	/// <summary>
	/// Labelisierter Passwort-Input
	/// Quelle: Login-Page
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PasswordStack : ContentView
	{
		public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
			propertyName: "LabelText",
			returnType: typeof(string),
			declaringType: typeof(PasswordStack),
			defaultValue: null,
			defaultBindingMode: BindingMode.TwoWay
		);

		public string LabelText
		{
			get => (string)GetValue(LabelTextProperty);
			set => SetValue(LabelTextProperty, value);
		}

		public static readonly BindableProperty PasswordProperty = BindableProperty.Create(
			propertyName: "Password",
			returnType: typeof(string),
			declaringType: typeof(PasswordStack),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.TwoWay
		);

		public string Password
		{
			get => (string)GetValue(PasswordProperty);
			set => SetValue(PasswordProperty, value);
		}

		public PasswordStack()
		{
			InitializeComponent();

			PasswordEntry.TextChanged += (sender, args) =>
			{
				ShowHidePasswordIcon.IsVisible = !string.IsNullOrEmpty(PasswordEntry.Text);
			};

			InnerStack.Margin = Device.RuntimePlatform == Device.Android ? new Thickness(0) : new Thickness(1);
		}

		/// <summary>
		/// On each layout pass the inner stack is given the width allocated to this view; the null
		/// check covers a call before the named element is set.
		/// </summary>
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			if (InnerStack != null)
			{
				InnerStack.WidthRequest = width;
			}
		}
	}
}
