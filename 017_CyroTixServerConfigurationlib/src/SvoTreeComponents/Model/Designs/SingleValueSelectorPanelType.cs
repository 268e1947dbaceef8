/*
 * Serializable enum choosing a combo box or radio-button panel for selectors.
 */
using System;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
  [Serializable]
  public enum SingleValueSelectorPanelType
  {
    ComboBox,

    RadioButtonBox
  }
}
