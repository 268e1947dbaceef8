/*
 * Describes a single-value selector: its item kind, its panel style, an untyped item list, and
 * items exposed as ISelectorItem.
 */
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using System.Collections;
using System.Collections.Generic;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
  public interface ISingleValueSelector
  {
    SingleValueSelectorItemType ItemType { get; }

    SingleValueSelectorPanelType PanelType { get; set; }

    IList ItemsAccess { get; }

    IList<ISelectorItem> GetItems();
  }
}
