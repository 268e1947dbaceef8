/*
 * Adapts the shared CustomEditor to the Android editor widget, adding a read-only mode, an
 * optional drawn border, and resizing of the surrounding ContentView while the soft keyboard is
 * shown. OnElementChanged saves the native default background, applies the read-only state and the
 * border, and subscribes to focus changes. OnElementPropertyChanged reapplies the same setters
 * when IsEditable or the border properties change.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using cyrotix.mobile.Droid.Helper;
using CyroTix.Mobile.UI.Controls.Primitive;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Editor = Android.Widget.EditText;
using Editor2 = Xamarin.Forms.Editor;

namespace cyrotix.mobile.Droid.Renderer
{
  public class CustomEditorRenderer : EditorRenderer
  {
    public CustomEditorRenderer(Context ctx) : base(ctx)
    {

    }

    /// <summary>
    /// Captured on each element change; SetBorder puts it back when BorderColor is cleared.
    /// </summary>
    private Android.Graphics.Drawables.Drawable _background;

    protected override void OnElementChanged(ElementChangedEventArgs<Editor2> e)
    {
      base.OnElementChanged(e);
      var el = e.NewElement as CustomEditor;
      if (el == null) return;
      if (Control == null) return;

      _background = Control.Background;
      SetAsReadOnlyFocusable(el);
      SetBorder(el);
      el.Focused += Control_FocusChange;
      el.Unfocused += Control_FocusChange;
    }

    /// <summary>
    /// Runs on both focus and unfocus, and only for editable editors inside a ContentView. It
    /// registers a keyboard callback that, on the main thread, lays out the content at the
    /// container height minus the keyboard height while the keyboard is shown, and at full height
    /// once it is hidden. For example, an 800-high container with a 300-high keyboard leaves 500
    /// for the content.
    /// </summary>
    private void Control_FocusChange(object sender, EventArgs e)
    {
      var el = Element as CustomEditor;
      if(el == null) return;
      if (!el.IsEditable) return;

      var c = Control;
      if (c == null) return;
      var pager = el.ContainerView as ContentView;
      // Usually wont be null, but might be if control is on a Content Template
      if (pager == null) return;
      KeyboardHelper.OnKeyboardShowHide(c, shown => {
        Device.BeginInvokeOnMainThread(() => {
          int keyboardHeight = KeyboardHelper.GetKeyboardHeight(c);
          var originalSizeAsRectangle = new Rectangle(0, 0,
              pager.Content.Bounds.Width, pager.Bounds.Height);
          pager.Content.Layout(shown
              ? new Rectangle(0, 0, originalSizeAsRectangle.Width, originalSizeAsRectangle.Height - keyboardHeight)
              : new Rectangle(0, 0, originalSizeAsRectangle.Width, originalSizeAsRectangle.Height));
        });
      });
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged(sender, e);
      var el = Element as CustomEditor;
      if(el == null) return;
      if (Control == null) return;

      if (string.Equals(e.PropertyName, nameof(CustomEditor.IsEditable)))
      {
        SetAsReadOnlyFocusable(el);
      }
      if (string.Equals(e.PropertyName, nameof(CustomEditor.BorderColor)) ||
          string.Equals(e.PropertyName, nameof(CustomEditor.BorderThickness)))
      {
        SetBorder(el);
      }
    }

    /// <summary>
    /// Switches long-click, the cursor and the soft keyboard together with IsEditable. In read-only
    /// mode suggestions are turned off, and any click or text change clears focus so the field
    /// cannot stay in editing. The two handlers are detached again when the editor becomes
    /// editable.
    /// </summary>
    private void SetAsReadOnlyFocusable(CustomEditor el)
    {
      Control.LongClickable = el.IsEditable;
      Control.SetCursorVisible(el.IsEditable);
      Control.ShowSoftInputOnFocus = el.IsEditable;
      if (el.IsEditable)
      {
        Control.Click -= Control_ClearFocus;
        Control.TextChanged -= Control_TextChanged;
      }
      else
      {
        Control.InputType = Android.Text.InputTypes.TextFlagNoSuggestions;
        Control.Click += Control_ClearFocus;
        Control.TextChanged += Control_TextChanged;
      }
    }

    private static void Control_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
    {
      ((FormsEditText)sender).ClearFocus();
    }

    /// <summary>
    /// Clearing and then requesting focus re-focuses on a tap, and the keyboard stays closed
    /// because ShowSoftInputOnFocus is off in read-only mode.
    /// </summary>
    private static void Control_ClearFocus(object sender, EventArgs e)
    {
      ((FormsEditText)sender).ClearFocus();
      ((FormsEditText)sender).RequestFocus();
    }

    private void SetBorder(CustomEditor el)
    {
      if (!el.BorderColor.HasValue)
      {
        Control.Background = _background;
        return;
      }
      // A color without a thickness gets a default of 1 written back to the element, which raises
      // a BorderThickness change and runs SetBorder again.
      if (!el.BorderThickness.HasValue)
      {
        el.BorderThickness = new Thickness(1.0);
      }

      // Only the left thickness is used. Radius is scaled by 3 and thickness by 2, so CornerRadius
      // 4 with thickness 1 gives a 12-pixel radius and a 2-pixel stroke.
      float r = (float)el.CornerRadius * 3;
      int w = (int)el.BorderThickness.Value.Left * 2;
      var shape = new Android.Graphics.Drawables.GradientDrawable();

      // A transparent fill means only the stroke is drawn over the parent.
      shape.SetColor((int)Android.Graphics.Color.Transparent);
      shape.SetCornerRadius(r);
      shape.SetStroke(w, el.BorderColor.Value.ToAndroid());

      Control.Gravity = Android.Views.GravityFlags.CenterVertical;
      Control.Background = shape;
    }
  }
}
