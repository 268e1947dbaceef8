/*
 * Lays out a dropdown header as a one-row grid: the title content fills star column 0, an optional
 * arrow image goes in auto column 1, and an optional open-card icon goes in auto column 2.
 * SetCollapseSwitch and SetOpenCardButton create those optional parts, and the tap-handler setters
 * attach recognizers to the whole header or to the icon area. SetCollapsedState records the state,
 * swaps the arrow picture and raises StateChanged; Toggle drives it by flipping the current value.
 */
using System;
using Xamarin.Forms;
using CyroTix.Mobile.UI.Settings;

namespace CyroTix.Mobile.UI.Controls.DropDown
{
	public class DropDownFrameHeader : Grid
	{
		private readonly DropDownHeaderContent _content;

		private Image _collapseSwitch;

		private BoxView openCardTapArea;
		private Image openCardIcon;
		
		public bool IsCollpased { get; private set; }

		public DropDownHeaderContent Content { get { return _content; } }

		public event EventHandler<DropDownFrameHeaderState> StateChanged;

		/// <summary>
		/// Each assignment adds another recognizer, so handlers pile up rather than replace one
		/// another. Set it only after SetOpenCardButton, which creates the tap area.
		/// </summary>
		public EventHandler OpenCardEventHandler
        {

            set
            {
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += value;
                openCardTapArea.GestureRecognizers.Add(tapGestureRecognizer);
            }
        }

		/// <summary>
		/// Like the open-card setter, each assignment adds a further recognizer, here on the whole
		/// grid, so a tap anywhere on the header reaches every handler assigned so far.
		/// </summary>
		public EventHandler HeaderTappedEventHandler
        {
            set
            {
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += value;
                GestureRecognizers.Add(tapGestureRecognizer);
            }
		}

		public DropDownFrameHeader(DropDownHeaderContent content)
		{
			_content = content;

			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;
			RowDefinitions = new RowDefinitionCollection
			{ 
				new RowDefinition{ Height = GridLength.Star }
			};
			ColumnDefinitions = new ColumnDefinitionCollection
			{ 
				new ColumnDefinition{ Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto }
			};

			Children.Add(_content, 0, 0);
		}

        public void SetOpenCardButton()
        {
            // The icon is InputTransparent and layered over a BoxView stretched to the 25x25
            // layout, so taps on the icon land on the BoxView that carries the open-card
            // recognizers.
            RelativeLayout openCardLayout = new RelativeLayout { WidthRequest = 25, HeightRequest = 25, Margin = new Thickness(0, 0, 28, 0) };
            openCardTapArea = new BoxView();
            openCardIcon = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25,
                InputTransparent = true,
                Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.folder_open.png")
            };
            openCardLayout.Children.Add(openCardTapArea, Constraint.Constant(0), Constraint.Constant(0),
                                        Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                        Constraint.RelativeToParent((parent) => { return parent.Height; }));
            openCardLayout.Children.Add(openCardIcon, Constraint.Constant(0), Constraint.Constant(0),
                                        Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                        Constraint.RelativeToParent((parent) => { return parent.Height; }));
            Children.Add(openCardLayout, 2, 0);

        }

		public DropDownFrameHeader()
            : this(new DropDownHeaderContent())
		{
		}

		/// <summary>
		/// Needs the arrow image created by SetCollapseSwitch. Collapsed shows the right-pointing
		/// arrow and expanded the down-pointing one. StateChanged fires on every call, even when
		/// the value is unchanged.
		/// </summary>
		public void SetCollapsedState(bool isCollapsed)
		{
			IsCollpased = isCollapsed;

			_collapseSwitch.Source = UiConst.LoadMobileResourceImage(IsCollpased ? "CyroTix.Mobile.Resources.DropdownArrow_Right.png" : "CyroTix.Mobile.Resources.DropdownArrow_Down.png");

			StateChanged?.Invoke(this, IsCollpased ? DropDownFrameHeaderState.Collapsed : DropDownFrameHeaderState.Expanded);
		}

		public void SetTitleBidning(BindableProperty targetProperty, BindingBase binding)
		{
			_content.TitleLabel.SetBinding(targetProperty, binding);
		}

		public void SetCollapseSwitch()
		{
            _collapseSwitch = new Image 
			{ 
				WidthRequest = 25, 
				HeightRequest = 25,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0,0 , 28,0)
			};

			LayoutChanged += (object sender, EventArgs args) =>
			{
				// Leaves room for the arrow beside the title: a 300-wide header with a 25-wide
				// arrow asks for 275 for the content.
				_content.WidthRequest = this.Width - _collapseSwitch.Width;
			};

			Children.Add(_collapseSwitch, 1, 0);

			// Starts expanded and raises StateChanged once, so listeners see the initial state.
			SetCollapsedState(false);
		}

		public void Toggle()
		{
			SetCollapsedState(!IsCollpased);
		}

    }
}
