/*
 * Displays one grid value as a white label inside a silver StackLayout, keeps the cell's column
 * and row index, and re-raises taps on the cell through its own Tapped event.
 */
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.DataGrid
{
	public class DataGridCell : StackLayout
	{
		readonly Label _label;

		public string Value
		{
			get { return _label.Text; }
			set { _label.Text = value; }
		}

		public int ColumnIndex { get; set; }
		public int RowIndex { get; set; }

		public event EventHandler Tapped;

		public DataGridCell (string value, int columnIndex, int rowIndex)
		{
			_label = new Label
			{
				BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};

			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;
			// The 1-unit padding lets the silver background show around the white label as a thin
			// border.
			Padding = new Thickness (1);
			Margin = new Thickness (-8, -7, 0, 0);
			BackgroundColor = Color.Silver;
			Children.Add (_label);

			Value = value;

			ColumnIndex = columnIndex;
			RowIndex = rowIndex;

			var tap = new TapGestureRecognizer ();
			// Forwards sender and args unchanged; with no subscribers the tap is dropped.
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
