/*
 * Measures how large a string renders on Android and shortens text to fit a width. MeasureTextSize
 * lays out a temporary TextView with no size limit and reads its measured size. GetCroppedText
 * calls it repeatedly through the shared Instance, dropping one character each time.
 */
using Android.App;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using CyroTix.Mobile.Interface.Helper;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

namespace cyrotix.mobile.Droid.Service
{
  public class TextMeter : ITextMeter
  {
    public static TextMeter Instance { get; } = new TextMeter();

    public Size MeasureTextSize(string text, double fontSize, string fontName = null)
    {
      try
      {
        TextView textView = new TextView(Android.App.Application.Context)
        {
          Typeface = GetTypeface(fontName)
        };
        textView.SetText(text, TextView.BufferType.Normal);
        textView.SetTextSize(ComplexUnitType.Px, (float) fontSize);

        // Force a Measurement and calculate Required width and height of TextView
        int widthMeasureSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
        int heightMeasureSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
        textView.Measure(widthMeasureSpec, heightMeasureSpec);

        // Any exception during measuring falls through to an empty Size of zero by zero.
        return new Size(textView.MeasuredWidth + 70, textView.MeasuredHeight);
      }
      catch (Exception)
      {
        // ignored
      }

      return new Size();
    }

    /// <summary>
    /// Removes characters from the end until the measured width is at most controlWidth times
    /// coefficient; with width 200 and coefficient 0.9 the limit is 180. "..." is appended only if
    /// something was removed, and the dots are not measured. Null or empty input comes back
    /// unchanged.
    /// </summary>
    public string GetCroppedText(string initialText, double fontSize, double controlWidth, double coefficient, string textFont = null)
    {
      bool isAdd = false;
      var text = initialText;
      var size = Instance.MeasureTextSize(text, fontSize, textFont);
      while (!string.IsNullOrEmpty(text) && size.Width > controlWidth * coefficient)
      {
        text = text.Remove(text.Length - 1, 1);
        // Later measurements use textFont as well.
        size = Instance.MeasureTextSize(text, fontSize, textFont);
        isAdd = true;
      }
      if (isAdd)

        text += "...";
      return text;
    }
    /// <summary>
    /// A null font name keeps the default typeface, and a named font is created in bold italic
    /// style.
    /// </summary>
    private static Typeface GetTypeface(string fontName)
    {
      var typeface = Typeface.Default;
      if (fontName != null)
      {
        typeface = Typeface.Create(fontName, TypefaceStyle.BoldItalic);
      }
      return typeface;
    }
  }
}
