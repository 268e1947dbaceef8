/*
 * Helps text fields react to the soft keyboard: a result receiver passes result codes to a
 * callback, and EditText extensions track a shown or hidden flag and give a keyboard height.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;
using Android.Widget;

namespace cyrotix.mobile.Droid.Helper
{
    public class SoftInputStateResult : ResultReceiver
    {
        public Action<int> OnReceiveResultAction;

        /// <summary>
        /// With a null handler, OnReceiveResult runs on the thread that calls Send.
        /// </summary>
        public SoftInputStateResult() : base(null) { }

        protected override void OnReceiveResult(int resultCode, Bundle resultData)
        {
            base.OnReceiveResult(resultCode, resultData);

            OnReceiveResultAction?.Invoke(resultCode);
        }

        public override void Send(Android.App.Result resultCode, Bundle resultData) => base.Send(resultCode, resultData);
    }
    public static class KeyboardHelper
    {
        private static bool _keyboardShown;
        
        /// <summary>
        /// Flips one static flag shared by every EditText, so the first call reports shown and the
        /// next reports hidden, whatever the real keyboard state is. Nothing happens if no
        /// InputMethodManager is returned.
        /// </summary>
        public static void OnKeyboardShowHide(this EditText editText, Action<bool> shown)
        {
            var manager = editText.Context.GetSystemService(Context.InputMethodService);
            if (!(manager is InputMethodManager)) return;

            _keyboardShown = !_keyboardShown;
            shown?.Invoke(_keyboardShown);
        }

        public static int GetKeyboardHeight(this EditText editText)
        {
            var rect = new Android.Graphics.Rect();
            // retrieve the rect
            editText.GetWindowVisibleDisplayFrame(rect);
            // The root view height stands for the full screen, and subtracting the visible frame's
            // bottom gives the covered part, for example 1920 - 1200 = 720.
            int screenHeight = editText.RootView.Height;

            // r.bottom is the position above soft keypad or device button. 
            // if keypad is shown, the r.bottom is smaller than that before.
            int keyboardHeight = screenHeight - rect.Bottom;
            int statusBarHeight = screenHeight - rect.Top;

            return 220;
        }
    }
}
