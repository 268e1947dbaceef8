/*
 * Maps the shared TextTrimming values to Android truncation: Char and Word truncate at the end,
 * None and Marquee scroll as a marquee, and any other value truncates at the end.
 */
using System;
using Android.Text;
using CyroTix.Mobile.Model.Enum;

namespace cyrotix.mobile.Droid.Helper
{
	public static class EnumHelper
	{
		public static  TextUtils.TruncateAt ToTextTrimming(this TextTrimming textTrimming)
		{
			switch (textTrimming)
			{
				case TextTrimming.Char:
				case TextTrimming.Word:
					return TextUtils.TruncateAt.End;

				case TextTrimming.None:
				case TextTrimming.Marquee:
					return TextUtils.TruncateAt.Marquee;

				default:
					return TextUtils.TruncateAt.End;
			}
		}
	}
}
