/*
 * Adapts the shared CustomEntry to the Android text field. It handles single- or multi-line text,
 * numeric input limited to digits, the culture's decimal separator and a minus sign, password
 * masking, and a read-only mode. Initial setup in OnElementChanged and later updates in
 * OnElementPropertyChanged go through the same setters. When the field turns read-only its input
 * type is saved in _editableInputType, and it is restored with the numeric key listener when the
 * field becomes editable again.
 */
using cyrotix.mobile.Droid.Helper;
using CyroTix.Mobile.UI.Controls.Primitive;
using System;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Text.Method;
using Android.Text;
using Android.Graphics;
using CyroTix.Mobile.Helper;
using Android.Content;
using System.Globalization;
using CyroTix.Mobile.Model.Environment;

namespace cyrotix.mobile.Droid.Renderer
{
  public class CustomEntryRenderer : EntryRenderer
  {

    /// <summary>
    /// Read once when the class is first used, so it reflects the platform culture at that moment.
    /// </summary>
    static readonly CultureInfo Culture = RuntimeEnvironment.Platform.GetCurrentCultureInfo();

    private Android.Graphics.Drawables.Drawable _background;

    /// <summary>
    /// Non-null only while the field is read-only; it holds the input type to restore.
    /// </summary>
    private Android.Text.InputTypes? _editableInputType;

    public CustomEntryRenderer(Context ctx) : base(ctx)
    {

    }

    protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
    {
      base.OnElementChanged(e);

      var el = e.NewElement as CustomEntry;
      if (el == null) return;
      if(Control == null) return;
      SetNumberDecimalSeparator(el);
      
      Control.VerticalScrollBarEnabled = false;
      Control.HorizontalScrollBarEnabled = false;
      Control.SetSingleLine(!el.IsMultiline);
      _background = Control.Background;
      
      SetAsReadOnlyFocusable(el);
      SetBorder(el, e);
      SetTransformationMethod(el);
    }

    private void SetTransformationMethod(CustomEntry el)
    {
      if (el.IsPassword)
      {
        Control.TransformationMethod = new PasswordTransformationMethod();
        return;
      }

      // Replaces any earlier password mask when IsPassword turns off.
      Control.TransformationMethod = new HideReturnsTransformationMethod();
    }

    private void SetNumberDecimalSeparator(CustomEntry el)
    {
      if (el.Keyboard == Keyboard.Numeric && Control != null)
      {
        string numberDecimalSeparator = Culture.NumberFormat.NumberDecimalSeparator;
        // For a culture whose separator is ",", the allowed characters are the ten digits, "," and
        // "-".
        string digits = "0123456789" + numberDecimalSeparator + "-";
        Control.KeyListener = DigitsKeyListener.GetInstance(digits);
      }
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged(sender, e);
      var el = Element as CustomEntry;
      if (el == null) return;
      if (Control == null) return;

      if (string.Equals(e.PropertyName, nameof(CustomEntry.IsEditable)))
      {
        SetAsReadOnlyFocusable(el);
      }
      if (string.Equals(e.PropertyName, nameof(CustomEntry.BorderColor)) ||
          string.Equals(e.PropertyName, nameof(CustomEntry.BorderThickness)))
      {
        SetBorder(el);
      }

      if (string.Equals(e.PropertyName, nameof(CustomEntry.IsPassword)))
      {
        SetTransformationMethod(el);
      }
    }

    private void SetAsReadOnlyFocusable(CustomEntry el)
    {
      Control.LongClickable = el.IsEditable;
      Control.SetCursorVisible(el.IsEditable);
      Control.ShowSoftInputOnFocus = el.IsEditable;
      if (el.IsEditable)
      {
        Control.Click -= Control_ClearFocus;
        Control.TextChanged -= Control_TextChanged;
        // Setting InputType replaces the key listener, so the numeric digit filter is applied
        // again right after.
        if (_editableInputType != null)
        {
          Control.InputType = _editableInputType.Value;
          _editableInputType = null;
          SetNumberDecimalSeparator(el);
        }
      }
      else
      {
        // Saved only on the first switch to read-only, so a repeated call does not overwrite the
        // real type with the read-only one.
        if (_editableInputType == null)
        {
          _editableInputType = Control.InputType;
        }
        // Suggestions are turned off, and a click or text change clears focus, so a read-only
        // field never stays in editing.
        Control.InputType = Android.Text.InputTypes.TextFlagNoSuggestions;
        Control.Click += Control_ClearFocus;
        Control.TextChanged += Control_TextChanged;
      }
    }

    private static void Control_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
    {
      ((FormsEditText) sender).ClearFocus();
    }

    /// <summary>
    /// Clearing and then requesting focus re-focuses on a tap without opening the keyboard, since
    /// ShowSoftInputOnFocus is off.
    /// </summary>
    private static void Control_ClearFocus(object sender, EventArgs e)
    {
      ((FormsEditText) sender).ClearFocus();
      ((FormsEditText) sender).RequestFocus();
    }

    /// <summary>
    /// Reads neither the border properties nor the optional event args. Every call makes the
    /// background transparent, removes padding and centres the text vertically.
    /// </summary>
    private void SetBorder(CustomEntry el, ElementChangedEventArgs<Entry> e = null)
    {
      Control.Gravity = Android.Views.GravityFlags.CenterVertical;
      Control.SetBackgroundColor(Android.Graphics.Color.Argb(0,0,0,0));
      Control.SetPadding(0,0,0,0);
    }
  }
}
