using System;
using System.Globalization;
using System.Threading;
using CyroTix.Framework.Session;

namespace CyroTix.AppStack.Util
{
    /// <summary>
    /// Runs a block (<c>using (new MainCultureSwitch())</c>) in the culture of the installation's main language
    /// (SecurityToken.MainLanguage of the current thread) and restores the thread's cultures afterwards. Without a
    /// token or main language, or with an unknown one, the cultures stay as they are.
    /// </summary>
    public sealed class MainCultureSwitch : IDisposable
    {
        private readonly CultureInfo _culture;
        private readonly CultureInfo _uiCulture;

        public MainCultureSwitch()
        {
            _culture = Thread.CurrentThread.CurrentCulture;
            _uiCulture = Thread.CurrentThread.CurrentUICulture;

            string mainLanguage = SecurityToken.FromThread()?.MainLanguage;
            if (string.IsNullOrEmpty(mainLanguage))
            {
                return;
            }
            try
            {
                var main = new CultureInfo(mainLanguage);
                Thread.CurrentThread.CurrentCulture = main;
                Thread.CurrentThread.CurrentUICulture = main;
            }
            catch (CultureNotFoundException)
            {
            }
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
        }
    }
}
