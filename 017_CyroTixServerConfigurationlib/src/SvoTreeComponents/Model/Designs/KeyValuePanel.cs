using System;
using System.Linq;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
    /// <summary>
    /// Old panel of key/value pairs; SvoUpgrade replaces it by the list editor GetDummyEditor
    /// builds.
    /// </summary>
    [Serializable]
    public sealed class KeyValuePanel : LegacyPanel
    {
        /// <summary>
        /// One key value list editor holding the panel's pairs as its defaults.
        /// </summary>
        public Editor GetDummyEditor()
        {
            return new KeyValuePairListEditor
            {
                DisplayName = PanelText,
                TargetString = GlobalTarget,
                BrickName = BrickName,
                MultiToolTip = BrickTooltip ?? MultiToolTip,
                IsSecure = IsSecure,
                PackageId = PackageId,
                KeyValueItems = Items.OfType<Editors.KeyValuePair>().Select(p => new KeyValueItem { Key = p.Key, Value = p.Value }).ToList()
            };
        }
    }
}
