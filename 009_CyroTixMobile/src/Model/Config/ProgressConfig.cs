/*
 * Holds the settings for a progress display: title text and styling, cancel text and callback,
 * mask type, colors, an auto-show flag and an optional timeout. The constructor fills in defaults.
 * Each Set method changes one or two values and returns the same instance, so calls can be
 * chained, for example new ProgressConfig().SetTitle(t).SetAutoShow(false).
 */
using CyroTix.Mobile.Model.Enum;
using CyroTix.MultiLang;
using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.Model.Config
{
    public class ProgressConfig
    {
        public string CancelText { get; set; }

        public string Title { get; set; }

        public double TitleFontSize { get; set; }

        public Color TitleTextColor { get; set; }

        public bool AutoShow { get; set; }

        public TimeSpan? DisplayTimeout { get; set; }

        public bool IsDeterministic { get; set; }

        public Color ProgressForeground { get; set; }

        public Color ProgressBackground { get; set; }

        public ProgressMaskType MaskType { get; set; }

        public Action OnCancel { get; set; }

        /// <summary>
        /// Title and CancelText come from LangHelper.T with the given keys. IsDeterministic stays
        /// false, OnCancel stays null and ProgressForeground and colors are set explicitly, since a
        /// field not assigned here keeps its type default.
        /// </summary>
        public ProgressConfig()
        {
            Title = LangHelper.T("6395#Laden");
            CancelText = LangHelper.T("358#Abbrechen");
            TitleFontSize = 15;
            TitleTextColor = Color.White;
            ProgressForeground = Color.White;
            MaskType = ProgressMaskType.Black;
            ProgressBackground = Color.Transparent;
            AutoShow = true;
            DisplayTimeout = null;
        }

        /// <summary>
        /// A null cancelText keeps the current text, but onCancel is always assigned, so calling
        /// SetCancel() with no arguments clears any callback set earlier.
        /// </summary>
        public ProgressConfig SetCancel(string cancelText = null, Action onCancel = null)
        {
            if (cancelText != null)
                CancelText = cancelText;

            OnCancel = onCancel;
            return this;
        }

        public ProgressConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ProgressConfig SetMaskType(ProgressMaskType maskType)
        {
            MaskType = maskType;
            return this;
        }

        public ProgressConfig SetAutoShow(bool autoShow)
        {
            AutoShow = autoShow;
            return this;
        }

        public ProgressConfig SetIsDeterministic(bool isDeterministic)
        {
            IsDeterministic = isDeterministic;
            return this;
        }
    }
}
