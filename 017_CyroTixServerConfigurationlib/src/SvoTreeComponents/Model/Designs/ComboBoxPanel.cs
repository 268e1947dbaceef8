/*
 * ComboBoxPanel is a panel design whose children are ComboBoxItem choices, each carrying a value
 * string, with DefaultValue naming the selected one. RemakeFromString builds one from a
 * semicolon-separated list. SetParentage marks the matching item as selected. GetDummyEditor
 * collapses the panel into one ComboBoxDummyEditor that lists every item value, and GetEditors,
 * GetSimpleEditorCollection and the brick definition rest on that same choice of default item.
 * ClonePanel copies the settings and the Editor children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
  [Serializable]
  public sealed class ComboBoxPanel : DesignWithChildren, IEditorPanel
  {
    private MultiLangString _panelText;
    private string _globalTarget;
    private string _toolTip;
    private string _brickName;
    private bool _isBrickInVisible;
    private bool _isSecure;
    private string _groupName;
    private string _defaultValue;
    private MultiLangString _multiToolTip;

    /// <summary>
    /// Each ';'-separated piece becomes an item whose value and display name are that piece, and
    /// the first piece becomes the default. Example: "low;high" gives two items with default "low";
    /// "a;;b" gives three, one of them empty. Null or empty input yields a panel with no items and
    /// a null default.
    /// </summary>
    public static ComboBoxPanel RemakeFromString(string input)
    {
      var newPanel = new ComboBoxPanel();
      if (String.IsNullOrEmpty(input)) return newPanel;

      var arr = input.Split(';');
      foreach (string text in arr)
      {
        newPanel.Items.Add(new ComboBoxItem { DefaultValue = text, DisplayName = new MultiLangString(text) });
      }
      newPanel.DefaultValue = ((ComboBoxItem)newPanel.Items.First()).DefaultValue;
      return newPanel;
    }

    public MultiLangString PanelText
    {
      get
      {
        if (_panelText == null)
        {
          _panelText = new MultiLangString();
        }
        return _panelText;
      }
      set { _panelText = value; }
    }

    /// <summary>
    /// Created on first read as a new GUID string and kept from then on. There is no setter.
    /// </summary>
    public string GroupName
    {
      get
      {
        if (String.IsNullOrEmpty(_groupName))
        {
          _groupName = Guid.NewGuid().ToString();
        }
        return _groupName;
      }

    }

    public string DefaultValue
    {
      get { return _defaultValue; }
      set
      {
        _defaultValue = value;
      }
    }

    /// <summary>
    /// Built lazily from the plain ToolTip string when no multilingual tooltip has been assigned.
    /// Empty ToolTip gives an empty MultiLangString.
    /// </summary>
    public MultiLangString MultiToolTip
    {
      get
      {
        if (_multiToolTip == null)
        {
          _multiToolTip = String.IsNullOrEmpty(_toolTip) ? new MultiLangString() : new MultiLangString(_toolTip);
        }
        return _multiToolTip;
      }
      set { _multiToolTip = value; }
    }

    /// <summary>
    /// Writing this property sets MultiToolTip, but reading it always returns null.
    /// </summary>
    public MultiLangString BrickTooltip
    {
      get
      {
        return null;
      }
      set { MultiToolTip = value; }
    }

    /// <summary>
    /// After the base parentage pass, marks the item whose value equals DefaultValue as selected. A
    /// non-empty default with no matching item selects nothing. An empty default selects the first
    /// item, if any.
    /// </summary>
    public override void SetParentage()
    {
      base.SetParentage();
      if (!String.IsNullOrEmpty(DefaultValue))
      {
        var item = Items.OfType<ComboBoxItem>().FirstOrDefault(n => n.DefaultValue == DefaultValue);
        if (item != null)
        {
          item.IsSelected = true;
          return;
        }
      }
      else
      {
        var firstItem = Items.OfType<ComboBoxItem>().FirstOrDefault();
        if (firstItem != null)
        {
          firstItem.IsSelected = true;
        }
      }
    }

    /// <summary>
    /// Refuses removal while one item or none is left, so the panel keeps at least one choice. The
    /// child argument is not inspected.
    /// </summary>
    public override bool CanRemoveChild(Editor child)
    {
      if (Items.Count() <= 1)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Children are copied through CloneEditor, keeping each TargetString. Children that are not
    /// Editors are dropped. The panel's own GlobalTarget is copied only when setTargetStrings is
    /// true and is "" otherwise.
    /// </summary>
    public IEditorPanel ClonePanel(bool setTargetStrings = false)
    {
      var newItems = new List<Design>();
      foreach (Editor item in Items.OfType<Editor>())
      {
        var newItem = item.CloneEditor();
        newItem.TargetString = item.TargetString;
        newItems.Add(newItem);
      }

      var newPanel = new ComboBoxPanel
      {
        BrickName = BrickName,
        MultiToolTip = MultiToolTip.Copy(),
        IsBrickInVisible = IsBrickInVisible,
        PanelText = PanelText.Copy(),
        DefaultValue = DefaultValue,
        IsSecure = IsSecure,
        BrickInternName = BrickInternName,
        ToolTip = ToolTip, 
        GlobalTarget = setTargetStrings ? GlobalTarget : ""
      };
      // Clearing first makes the clone hold exactly the copied items.
      newPanel.Items.Clear();
      foreach (var item in newItems)
      {
        newPanel.Items.Add(item);
      }
      return newPanel;
    }

    public string GlobalTarget
    {
      get { return _globalTarget; }
      set
      {
        _globalTarget = value ?? "";
      }
    }

    public string BrickInternName { get; set; }

    public string ToolTip
    {
      get { return _toolTip; }
      set { _toolTip = value; }
    }

    public string BrickName
    {
      get { return _brickName; }
      set { _brickName = value; }
    }


    public bool IsBrickInVisible
    {
      set { _isBrickInVisible = value; }
      get { return _isBrickInVisible; }
    }


    public bool IsSecure
    {
      set { _isSecure = value; }
      get { return _isSecure; }
    }

    public override string ToString()
    {
      return "ComboBoxPanel: " + base.ToString();
    }

    [XmlIgnore]
    public List<Design> ItemsList { get; set; }

    public override Editor[] GetEditors(int packageId)
    {
      var result = GetDummyEditor();
      return result == null ? new Editor[0] : new Editor[] {result};
    }

    /// <summary>
    /// Picks the item whose value equals DefaultValue, falling back to the first item. It returns
    /// null only when there are no ComboBoxItems.
    /// </summary>
    public Editor GetDummyEditor()
    {
      var defItem = Items.OfType<ComboBoxItem>().FirstOrDefault(n => n.DefaultValue == DefaultValue);
      if (defItem == null)
      {
        defItem = Items.OfType<ComboBoxItem>().FirstOrDefault();
      }
      if (defItem == null)
      {
        return null;
      }
      var dummy = new ComboBoxDummyEditor
      {
        DisplayName = PanelText ?? MultiToolTip ?? new MultiLangString("NoName"),
        DefaultValue = defItem.DefaultValue,
        TargetString = GlobalTarget,
        IsBrickInVisible = IsBrickInVisible,
        BrickInternName = BrickInternName
      };
      // All item values are passed on in item order, so the dummy knows every selectable value.
      var targStrings = Items.OfType<ComboBoxItem>().Select(n => n.DefaultValue).ToList();
      dummy.KeyValueTargetStrings = targStrings;
      return dummy;
    }


    /// <summary>
    /// Uses the same default-item choice as GetDummyEditor but prefers MultiToolTip over PanelText
    /// for the display name. An empty BrickName falls back to PanelText converted to a string. The
    /// value type is always String.
    /// </summary>
    public override SvoBrickInfo[] GetEditorsForBrickDefinition()
    {
      if (Items == null || Items.Count == 0) return new SvoBrickInfo[0];

      var defItem = Items.OfType<ComboBoxItem>().FirstOrDefault(n => n.DefaultValue == DefaultValue);
      if (defItem == null)
      {
        defItem = Items.OfType<ComboBoxItem>().FirstOrDefault();
      }
      if (defItem == null)
      {
        return new SvoBrickInfo[0];
      }

      var results = new List<SvoBrickInfo>();
      results.Add(new SvoBrickInfo
      {
        DisplayName = MultiToolTip ?? PanelText ?? new MultiLangString("NoName"),
        TargetString = GlobalTarget,
        MultiToolTip = MultiToolTip,
        DefaultValueString = defItem.DefaultValue,
        BrickName = String.IsNullOrEmpty(BrickName) ? (string)PanelText : BrickName,
        IsBrickInVisible = IsBrickInVisible,
        ReturnType = typeof(String)
      });
      return results.ToArray();
    }


    /// <summary>
    /// Returns the same single dummy editor as GetEditors, or an empty array when no item exists.
    /// </summary>
    public override Editor[] GetSimpleEditorCollection(int packageId)
    {
      var result = GetDummyEditor();
      return result == null ? new Editor[0] : new Editor[] { result };
    }

    public override string IconImageString
    {
      get { return @"\res\svo_groupbox"; }
    }

    public override bool HasHeader { get { return true; } }
  }
}
