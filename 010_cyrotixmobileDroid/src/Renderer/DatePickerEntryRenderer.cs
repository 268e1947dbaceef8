/*
 * Replaces the native view of a Forms DatePicker with a non-focusable EditText. It shows a date
 * dialog when the Entry of an enclosing DatePickerEntry gains focus. The chosen date comes back
 * through OnDateSet, the dialog listener this renderer implements, and is written to both the
 * Forms DatePicker and the DatePickerEntry.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using CyroTix.Mobile.UI.Controls.DateTime;
using System;
using System.Reflection;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace cyrotix.mobile.Droid.Renderer
{
  public class DatePickerEntryRenderer : ViewRenderer<Xamarin.Forms.DatePicker, EditText>, DatePickerDialog.IOnDateSetListener
  {

    private DatePickerEntry _parent;


    public DatePickerEntryRenderer(Context ctx) : base(ctx)
    {

    }

    protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
    {
      base.OnElementChanged(e);

      if (Control == null)
      {
        SetNativeControl(new EditText(Context));
      }

      if (Control == null)
        return;

      Control.Focusable = false;
      Control.FocusableInTouchMode = false;
      Control.Clickable = false;

      var el = e.NewElement;
      if (el == null) return;
      

      // The focus handler is attached only when the picker sits two levels below a
      // DatePickerEntry; otherwise OnDateSet returns without changing anything.
      _parent = el.Parent.Parent as DatePickerEntry;
      if (_parent != null)
      {
        _parent.Entry.Focused += entry_Focused;
      }
    }

    private void entry_Focused(object sender, FocusEventArgs e)
    {
      var element = Element;
      // Marks the Forms element as focused from the renderer side.
      ElementController.SetValueFromRenderer(VisualElement.IsFocusedProperty, true);
      const BindingFlags bindingFlag = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField;

      var dialogField = typeof(DatePickerRenderer).GetField("_dialog", bindingFlag) ??
                        typeof(DatePickerRenderer).GetField("dialog", bindingFlag);

      if (dialogField == null)
      {
        System.Diagnostics.Debug.WriteLine("Failed to locate dialog member");
        return;
      }

      // Android months are zero-based, so the Forms month is lowered by one here and raised again
      // in OnDateSet; March, month 3, is passed as 2.
      var dialog = new DatePickerDialog(Context, Android.App.AlertDialog.ThemeHoloLight, this, element.Date.Year, element.Date.Month - 1,
          element.Date.Day);

      // A disabled picker is still marked focused but shows no dialog.
      if (element.IsEnabled)
        dialog.Show();
    }

    public void OnDateSet(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
    {
      if(Element == null || _parent == null)
        return;

      var el = _parent;
      var date = new System.DateTime(year, monthOfYear + 1, dayOfMonth);
      Element.Date = date;
      el.Date = date;
    }
  }
}
