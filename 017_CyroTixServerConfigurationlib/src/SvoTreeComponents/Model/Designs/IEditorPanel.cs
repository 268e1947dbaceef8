using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using System.Collections.Generic;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
  /// <summary>
  /// Panel contract used by the configuration editor. GlobalTarget, BrickInternName and BrickName
  /// tie a panel to its place in the Svo tree.
  /// </summary>
  public interface IEditorPanel
  {
    /// <summary>
    /// setTargetStrings defaults to false, so a plain ClonePanel() call passes false.
    /// </summary>
    IEditorPanel ClonePanel(bool setTargetStrings = false);

    /// <summary>
    ///   Global place of Svo in SvoTree
    /// </summary>
    string GlobalTarget { get; set; }

    /// <summary>
    ///   Name of the brick in the Svotree, which is responsible for this panel
    /// </summary>
    string BrickInternName { get; set; }

    /// <summary>
    ///   Displayed name of the source brick in the Svotree, which is responsible for this panel
    /// </summary>
    string BrickName { get; set; }

    /// <summary>
    ///   List with items. Here are also Metadata for each item included.
    ///   This should be the place for multiple usage. For example scrolling or wide switching with small part
    /// </summary>
    List<Design> ItemsList { get; set; }

    /// <summary>
    ///   Text / controll which sits on the panel
    /// </summary>
    MultiLangString PanelText { get; set; }

    /// <summary>
    /// Kept as a separate list from ItemsList, so callers must choose which of the two they fill.
    /// </summary>
    List<Design> Items { get; set; }

    Editor GetDummyEditor();

    bool IsSecure { get; set; }
  }
}
