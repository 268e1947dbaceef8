/*
 * Builds a grid header: a bold, size-20 label with the column name in a silver-framed StackLayout,
 * whose taps are re-raised through the Tapped event.
 */
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.DataGrid
{
	public class DataGridColumn : StackLayout
	{
		public Label ContentLabel { get; }

		public event EventHandler Tapped;

		public DataGridColumn (string columnName, Color backgroundColor = new Color ())
		{
			Padding = new Thickness (1);
			// Shifts left by 8 like a cell, but without the cell's upward shift of 7.
			Margin = new Thickness (-8, 0, 0, 0);

			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;
			BackgroundColor = Color.Silver;

			// A default Color, whether omitted or passed explicitly, is replaced by white.
			ContentLabel = new Label
			{
				Text = columnName,
				VerticalOptions = LayoutOptions.Start,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = 20,
				FontFamily = "Bold",
				BackgroundColor = backgroundColor == new Color () ? Color.White : backgroundColor
			};

			Children.Add (ContentLabel);

			var tap = new TapGestureRecognizer ();
			tap.Tapped += (sender, args) =>
			{
				if (Tapped != null)
				{
					Tapped (sender, args);
				}
			};

			GestureRecognizers.Add (tap);
		}
	}
}
