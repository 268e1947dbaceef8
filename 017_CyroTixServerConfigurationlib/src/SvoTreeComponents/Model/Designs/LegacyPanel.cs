using System;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
    /// <summary>
    /// Common part of the old panel designs that SvoUpgrade replaces by editors: target, text,
    /// brick name, tool tip and secure flag the new editor takes over.
    /// </summary>
    [Serializable]
    public abstract class LegacyPanel : DesignWithChildren
    {
        private string _globalTarget = "";
        private MultiLangString _panelText;

        public string GlobalTarget
        {
            get { return _globalTarget; }
            set { _globalTarget = value ?? ""; }
        }

        public MultiLangString PanelText
        {
            get { return _panelText ?? (_panelText = new MultiLangString()); }
            set { _panelText = value; }
        }

        public string BrickName { get; set; }

        public MultiLangString MultiToolTip { get; set; }

        /// <summary>
        /// Tool tip of the brick; preferred over MultiToolTip when the panel is converted.
        /// </summary>
        public MultiLangString BrickTooltip { get; set; }

        public bool IsSecure { get; set; }

        public override string IconImageString => @"\res\svo_groupbox";

        public override bool HasHeader => true;
    }

    /// <summary>
    /// Old group of radio buttons; SvoUpgrade turns it into an IntSelectorEditor.
    /// </summary>
    [Serializable]
    public sealed class RadioButtonPanel : LegacyPanel
    {
    }

    /// <summary>
    /// One choice of an old RadioButtonPanel.
    /// </summary>
    [Serializable]
    public sealed class RadioButton : Design
    {
        private MultiLangString _displayName;

        public MultiLangString DisplayName
        {
            get { return _displayName ?? (_displayName = new MultiLangString()); }
            set { _displayName = value; }
        }

        public bool IsSelected { get; set; }

        public override string IconImageString => "";

        public override bool HasHeader => false;
    }
}
