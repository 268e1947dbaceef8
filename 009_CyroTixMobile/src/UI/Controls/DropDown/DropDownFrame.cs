/*
 * Builds a bordered card whose body can be folded away under a header row. The bindable Collapsed
 * value flows through UpdateState into the header's SetCollapsedState. The header's StateChanged
 * event then comes back to UpdateCollapsedState, which shows or hides the body view. The header
 * label's text is bound to Title, and subclasses supply the header or get a default one through
 * the protected constructors.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using CyroTix.Mobile.UI.Settings;

namespace CyroTix.Mobile.UI.Controls.DropDown
{
	public class DropDownFrame : Frame
	{
		public static readonly BindableProperty TitleProperty =
			BindableProperty.Create(
				"Title",
				typeof(string),
				typeof(DropDownFrame),
				null,
				BindingMode.OneWay
			);
		
		public static readonly BindableProperty CollapsedProperty =
			BindableProperty.Create(
				"Collapsed",
				typeof(bool),
				typeof(DropDownFrame),
				false,
				BindingMode.OneWay,
				propertyChanged: UpdateState
			);
		
		private readonly StackLayout _innerStack = new StackLayout();
		private readonly ContentView _contentView = new ContentView();

		private static readonly Color DefaultBackgroundColor =
			UiConst.ListViewCardHeaderColor;

		public string Title
		{
			get
			{
				return (string) GetValue(TitleProperty);
			}

			set
			{
				SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Reads and writes the header's state directly. A change made here or by Header.Toggle
		/// reaches the body through StateChanged but is never written back to Collapsed, so the two
		/// values can differ.
		/// </summary>
		public bool IsCollapsed
		{
			get
			{
				return Header.IsCollpased;
			}

			set
			{
				Header.SetCollapsedState(value);
			}
		}

		public bool Collapsed
		{
			get
			{
				return (bool) GetValue(CollapsedProperty);
			}

			set
			{
				SetValue(CollapsedProperty, value);
			}
		}

		public View BodyContent
		{
			protected get
			{	
				return _contentView.Content;
			}

			set
			{
				_contentView.Content = value;
			}
		}

		public DropDownFrameHeader Header { get; }

		protected DropDownFrame(DropDownFrameHeader header)
		{
			Header = header;
			
			SetVisualParameters();
			CreateHeader();
			CreateContent();
		}

		protected DropDownFrame() : this(new DropDownFrameHeader())
		{
		}

		private void SetVisualParameters()
        {
            BorderColor = Color.Silver;
            Margin = new Thickness(2, 2, 2, 2);
            Padding = new Thickness(4,4,4,4);

            BackgroundColor = DefaultBackgroundColor;
        }

		private void CreateContent()
		{
			_innerStack.Orientation = StackOrientation.Vertical;
			// The header sits in its own white, shadowless frame with 1-unit top and bottom
			// padding, stacked above the body with zero spacing.
			Frame whiteFrame = new Frame()
			{
				Margin = 0,
				Padding = new Thickness(0, 1, 0, 1),
				BackgroundColor = Color.White,
				HasShadow = false,
                CornerRadius = 0,
                BorderColor = UiConst.GroupFrameColor,
				Content = Header
			};
			_innerStack.Children.Add(whiteFrame);
			_innerStack.Children.Add(_contentView);
			_innerStack.VerticalOptions = LayoutOptions.FillAndExpand;
			_innerStack.Spacing = 0;
			Content = _innerStack;
        }

		private void CreateHeader()
		{
			Header.SetTitleBidning(
				Label.TextProperty,
				new Binding("Title", BindingMode.Default, null, null, null, this)
			);

			Header.StateChanged += (object sender, DropDownFrameHeaderState state) =>
			{
				UpdateCollapsedState(state == DropDownFrameHeaderState.Collapsed);
			};

			// The StateChanged handler is attached first so this sync can reach the body.
			// BindableProperty only calls UpdateState when the value changes, so assigning false
			// over the default false does nothing. A header that is already collapsed triggers
			// SetCollapsedState(true) and hides the body.
			Collapsed = Header.IsCollpased;
		}

		private static void UpdateState(BindableObject source, object oldState, object newState)
		{
			bool state = (bool) newState;

			DropDownFrame dropDownFrame = (DropDownFrame) source;
            dropDownFrame.IsCollapsed = state;
		}

		private void UpdateCollapsedState(bool isCollapsed)
		{
			_contentView.IsVisible = !isCollapsed;
		}
    }
}
