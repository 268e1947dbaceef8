/*
 * Shows a Xamarin.Forms TimePicker as a non-editable Android text field. When the Entry of the
 * enclosing TimePickerEntry gains focus, it opens a native time dialog. The chosen hour and minute
 * come back through OnTimeSet and are written to both the picker and the TimePickerEntry.
 */
using System;
using System.Reflection;
using Android.App;
using Android.Content;
using Java.Lang;
using cyrotix.mobile.Droid.Helper;
using CyroTix.Mobile.UI.Controls.DateTime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Context = Android.Content.Context;

namespace cyrotix.mobile.Droid.Renderer
{
	public class TimePickerEntryRenderer : ViewRenderer<TimePicker, Android.Widget.EditText>, TimePickerDialog.IOnTimeSetListener
	{
		private TimePickerEntry _parent;

		public TimePickerEntryRenderer(Context ctx) : base(ctx)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
		{
			base.OnElementChanged(e);

			if (this.Control == null)
			{
				SetNativeControl(new Android.Widget.EditText(Context));
			}

			if (this.Control == null) return;

			// The field itself never takes focus or clicks, so the time can only be changed
			// through the dialog.
			this.Control.Focusable = false;
			this.Control.FocusableInTouchMode = false;
			this.Control.Clickable = false;

			TimePicker view = e.NewElement;

			if (view == null)
				return;

			// The TimePickerEntry must sit two levels up; otherwise no focus handler is attached
			// and OnTimeSet ignores results.
			_parent = view.Parent.Parent as TimePickerEntry;
			
			if (_parent != null)
				_parent.Entry.Focused += entry_Focused;
		}

		void entry_Focused(object sender, FocusEventArgs e)
		{
			TimePicker tp = this.Element;
			tp.SetValueFromRenderer(TimePicker.IsFocusedProperty, true);

			const BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField;
			// The dialog opens only if Xamarin's TimePickerRenderer has a private field named
			// "_dialog" or "dialog".
			if ((typeof(TimePickerRenderer).GetField("_dialog", bindingFlags) ?? typeof(TimePickerRenderer).GetField("dialog", bindingFlags)) == null)
				return;

			TimeSpan span = tp.Time;
			// The dialog uses 24-hour time for durations or when the device is set to 24-hour
			// time.
			new TimePickerDialog(Context, 3, this, span.Hours, span.Minutes, _parent.IsDuration || DateTimeUtils.Is24HourView).Show();
		}

		public void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute)
		{
			if (_parent == null || Control == null) return;
			// Seconds are set to zero, so picking 14:05 stores 14:05:00.
			_parent.Time = Element.Time = new TimeSpan(hourOfDay, minute, 0);
		}
	}
}
