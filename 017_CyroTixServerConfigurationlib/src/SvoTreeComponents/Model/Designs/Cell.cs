/*
 * Cell is a design node for one value slot: a target path, a multilingual name and tooltip, a
 * default value, and one sub-design, either an Editor or an IEditorPanel, chosen by an editor
 * index. ChangeSubEditor and MakeCellEditor map that index to a concrete editor type through
 * MakeSubDesign, which copies the cell's target, name and default onto the new sub-design and sets
 * its Parent and PackageId. The SubEditor setter pushes the brick name, tooltip and name onto
 * whatever it receives. The default-value properties only convert dates once a DateEditor is set,
 * so the order of assignment matters. ReturnType, and so GetEditorsForBrickDefinition, need a
 * sub-editor to be set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.SvoTreeComponents.Model.Designs;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
  [Serializable]
  public class Cell : DesignWithChildren
  {
    private bool _isSecure;
    private bool _isBrickInVisible;
    private string _globalTarget;
    private string _globalDefaultValue;
    private int _editorIndex;
    private MultiLangString _multiToolTip = new MultiLangString();
    private MultiLangString _globalName;
    private string _brickName;
    private string _brickInternName;

    public Cell()
    {
      // Each new cell gets a unique target of the form "<guid>.Value"; CloneCell overwrites it
      // when it copies a cell.
      GlobalTarget = $"{Guid.NewGuid()}.Value";
    }

    public string GlobalTarget
    {
      get { return _globalTarget; }
      set
      {
        // A null target is stored as "", so readers never see null here.
        _globalTarget = value ?? "";
      }
    }

    public MultiLangString GlobalName
    {
      get
      {
        // Created on first read, so callers such as MakeSubDesign and CloneCell can use the name
        // without a null check.
        if (_globalName == null)
        {
          _globalName = new MultiLangString();
        }
        return _globalName;
      }
      set { _globalName = value; }
    }

    public string GlobalDefaultValue
    {
      get { return _globalDefaultValue; }
      set
      {
        // Date defaults are normalised to the invariant short-date form (MM/dd/yyyy). Every other
        // editor, or no sub-editor yet, stores the text unchanged. So a value set before SubEditor
        // is a DateEditor is kept raw.
        if (value != null && SubEditor is DateEditor)
        {
          DateTime d;
          // The current culture is tried first. If a string fits both forms, the current-culture
          // reading wins.
          if (DateTime.TryParseExact(value, "d", CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
          {
            _globalDefaultValue = d.ToString("d", CultureInfo.InvariantCulture);
            return;
          }
          if (DateTime.TryParseExact(value, "d", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
          {
            _globalDefaultValue = d.ToString("d", CultureInfo.InvariantCulture); //bleibt so!
            return;
          }
          // A string neither culture can read as a short date leaves the previously stored default
          // unchanged rather than clearing it.
          return; // === undefiniert!
        }

        _globalDefaultValue = value ?? "";
      }
    }

    [XmlIgnore]
    public string UiGlobalDefaultValue
    {
      get
      {
        if (SubEditor is DateEditor)
        {
          DateTime d;
          // Stored values are expected in invariant form, so the invariant culture is tried first;
          // a value the invariant form cannot read is tried in the current culture.
          if (DateTime.TryParseExact(GlobalDefaultValue, "d", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
          {
            return d.ToString("d", CultureInfo.CurrentCulture); //aktuelle Kultur!
          }
          if (DateTime.TryParseExact(GlobalDefaultValue, "d", CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
          {
            return d.ToString("d", CultureInfo.CurrentCulture); //aktuelle Kultur!
          }
        }
        return GlobalDefaultValue;
      }
      set
      {
        // Goes through GlobalDefaultValue, so UI input in the current culture is turned into
        // invariant form. Without a sub-editor there is no shown form to read the value by, so
        // the stored default is kept (a clone gets it through GlobalDefaultValue).
        if (SubEditor != null)
        {
          GlobalDefaultValue = value;
        }
      }
    }

    public string BrickName
    {
      get { return _brickName; }
      set { _brickName = value; }
    }


    public string BrickInternName
    {
      get { return _brickInternName; }
      set { _brickInternName = value; }
    }


    public MultiLangString BrickTooltip
    {
      get { return _multiToolTip; }
      set { _multiToolTip = value; }
    }


    public int EditorIndex
    {
      get { return _editorIndex; }
      set
      {
        if (value == _editorIndex) return;
        _editorIndex = value;
      }
    }


    /// <summary>
    /// Takes the result type from the sub-editor, or for a panel from its dummy editor. A null or
    /// other sub-design throws, and GetEditorsForBrickDefinition calls this too.
    /// </summary>
    public Type ReturnType
    {
      get
      {
        if (_subEditor is Editor)
        {
          return ((Editor)_subEditor).ReturnType;
        }
        if (_subEditor is IEditorPanel)
        {
          return ((IEditorPanel)_subEditor).GetDummyEditor().ReturnType;
        }
        throw new Exception("xml was not properly transformed (subeditor is neither Editor nor IEditorPanel: " + _subEditor + ")");
      }
    }

    /// <summary>
    /// Replaces the sub-editor only when none exists or the index maps to a different type.
    /// Example: a cell with an IntEditor and the TextEditor index gets a new TextEditor seeded with
    /// GlobalDefaultValue, while the IntegerEditor index keeps the existing instance and its
    /// settings.
    /// </summary>
    public void ChangeSubEditor(int editorIndex)
    {
      bool renew = false;
      if (SubEditor == null)
      {
        renew = true;
      }
      else  //es gibt einen alten oder einen Editor ist noch nicht gewählt!
      {
        Type chosenType = null;
        switch (editorIndex)
        {
          case (int)EditorType.BoolEditor:
            chosenType = typeof(BoolEditor);
            break;
          case (int)EditorType.ColorEditor:
            chosenType = typeof(ColorEditor);
            break;
          case (int)EditorType.DateEditor:
            chosenType = typeof(DateEditor);
            break;
          case (int)EditorType.IntegerEditor:
            chosenType = typeof(IntEditor);
            break;
          case (int)EditorType.NumberEditor:
            chosenType = typeof(NumberEditor);
            break;
          case (int)EditorType.TermsEditor:
            chosenType = typeof(TermsEditor);
            break;
          case (int)EditorType.TextEditor:
            chosenType = typeof(TextEditor);
            break;
          case (int)EditorType.TransNumberEditor:
            chosenType = typeof(TransNumberEditor);
            break;
          case (int)EditorType.FidSelectorEditor:
            chosenType = typeof(FidSelectorEditor);
            break;
          case (int)EditorType.StringSelectorEditor:
            chosenType = typeof(StringSelectorEditor);
            break;
          case (int)EditorType.IntSelectorEditor:
            chosenType = typeof(IntSelectorEditor);
            break;
        }
        // An index not in the switch leaves chosenType null, so it counts as different, and
        // MakeSubDesign then throws for it.
        if (chosenType != SubEditor.GetType())  //wirklich einen anderen Editor-Typ gewählt!
        {
          renew = true;
        }
      }
      if (renew)
      {
        SubEditor = MakeSubDesign(this, editorIndex, GlobalDefaultValue);
      }
    }
    /// <summary>
    /// Builds a separate editor for the cell without assigning it as SubEditor. A missing
    /// sub-editor is first created so the selector editors below can be copied from it.
    /// </summary>
    public static Editor MakeCellEditor(Cell cell, int editorIndex, string defaultValue)
    {
      if (cell.SubEditor == null)
      {
        cell.SubEditor = MakeSubDesign(cell, editorIndex, defaultValue);
      }

      Editor newEditor = null;
      switch (editorIndex)
      {
        case (int)EditorType.BoolEditor:
          newEditor = new BoolEditor { DefaultValue = defaultValue };
          break;
        case (int)EditorType.ColorEditor:
          newEditor = new ColorEditor { DefaultValue = defaultValue };
          break;
        case (int)EditorType.DateEditor:
          newEditor = new DateEditor { DefaultValue = defaultValue };
          break;
        case (int)EditorType.IntegerEditor:
          newEditor = new IntEditor { DefaultValue = defaultValue };
          break;
        case (int)EditorType.NumberEditor:
          newEditor = new NumberEditor { DefaultValue = defaultValue };
          break;
        case (int)EditorType.TermsEditor:
          newEditor = new TermsEditor { DefaultValue = defaultValue };
          break;
        case (int)EditorType.TextEditor:
          newEditor = new TextEditor { DefaultValue = defaultValue };
          break;
        case (int)EditorType.TransNumberEditor:
          newEditor = new TransNumberEditor { DefaultValue = defaultValue };
          break;
        case (int)EditorType.FidSelectorEditor:
          newEditor = new FidSelectorEditor { DefaultValue = defaultValue };
          break;
        case (int)EditorType.StringSelectorEditor:
          // The selector editors are built from the cell's current sub-editor instead of the
          // defaultValue argument. The 'as' cast yields null when that sub-editor is of another
          // type.
          newEditor = new StringSelectorEditor(cell.SubEditor as StringSelectorEditor);
          break;
        case (int)EditorType.IntSelectorEditor:
          newEditor = new IntSelectorEditor(cell.SubEditor as IntSelectorEditor);
          break;
      }

      if (newEditor != null)
      {
        newEditor.DisplayName = cell.GlobalName;
      }

      if (newEditor is IEditorPanel)
      {
        ((IEditorPanel)newEditor).PanelText = cell.GlobalName;
      }
      // Reached for any index not in the switch. The Parent and PackageId lines below rely on a
      // non-null editor.
      if (newEditor == null)
      {
        throw new Exception("jemand hat heimlich einen neuen Editor definiert!");
      }
      newEditor.Parent = cell;
      newEditor.PackageId = cell.PackageId;
      return newEditor;
    }

    /// <summary>
    /// Creates the design for an editor index and fills it from the cell. Plain editors start
    /// empty. The selector editors are rebuilt from the default string through RemakeFromString.
    /// Unknown indices throw.
    /// </summary>
    private static Design MakeSubDesign(Cell cell, int editorIndex, string defaultValue)
    {
      Design newSubDesign = null;
      string setValDefault = defaultValue;

      switch (editorIndex)
      {
        case (int)EditorType.BoolEditor:
          newSubDesign = new BoolEditor();
          break;
        case (int)EditorType.ColorEditor:
          newSubDesign = new ColorEditor();
          break;
        case (int)EditorType.DateEditor:
          newSubDesign = new DateEditor();
          break;
        case (int)EditorType.IntegerEditor:
          newSubDesign = new IntEditor();
          break;
        case (int)EditorType.NumberEditor:
          newSubDesign = new NumberEditor();
          break;
        case (int)EditorType.TermsEditor:
          newSubDesign = new TermsEditor();
          break;
        case (int)EditorType.TextEditor:
          newSubDesign = new TextEditor();
          break;
        case (int)EditorType.TransNumberEditor:
          newSubDesign = new TransNumberEditor();
          break;
        case (int)EditorType.FidSelectorEditor:
          newSubDesign = new FidSelectorEditor();
          break;
        case (int)EditorType.StringSelectorEditor:
          newSubDesign = StringSelectorEditor.RemakeFromString(setValDefault);
          break;
        case (int)EditorType.IntSelectorEditor:
          newSubDesign = IntSelectorEditor.RemakeFromString(setValDefault);
          break;
      }

      if (newSubDesign is Editor)
      {
        ((Editor)newSubDesign).TargetString = cell.GlobalTarget;
        ((Editor)newSubDesign).DisplayName = cell.GlobalName;
        // A null default becomes "", so an Editor built here never carries a null default.
        if (!String.IsNullOrEmpty(setValDefault))
        {
          ((Editor) newSubDesign).DefaultValue = defaultValue;
        }
        else
        {
          ((Editor) newSubDesign).DefaultValue = "";
        }
      }
      // Panels take the cell's target and name instead of an editor default value.
      if (newSubDesign is IEditorPanel)
      {
        ((IEditorPanel)newSubDesign).GlobalTarget = cell.GlobalTarget;
        ((IEditorPanel)newSubDesign).PanelText = cell.GlobalName;
      }

      if (newSubDesign == null)
      {
        throw new Exception("jemand hat heimlich einen neuen Editor definiert!");
      }

      newSubDesign.Parent = cell;
      newSubDesign.PackageId = cell.PackageId;

      return newSubDesign;
    }

    private Design _subEditor;
    /// <summary>
    /// Assigning a sub-design re-parents it to this cell and copies the cell's current brick name,
    /// tooltip and name into it. Those values are copied at assignment time, so they should be set
    /// on the cell before the sub-editor.
    /// </summary>
    public Design SubEditor
    {
      get { return _subEditor; }
      set
      {
        // A value of the same type as the current sub-editor is ignored, so the existing instance
        // and its settings survive. Only a type change or null actually replaces it.
        if (_subEditor != null && value != null && _subEditor.GetType() == value.GetType())
        {
          return;
        }
        _subEditor = value;
        if (_subEditor != null)
        {
          _subEditor.Parent = this;
          if (_subEditor is Editor)
          {
            var editor = (Editor) _subEditor;
            editor.BrickName = BrickName;
            editor.MultiToolTip = BrickTooltip;
            editor.OverrideDisplayName(GlobalName);
          }
          if (_subEditor is IEditorPanel)
          {
            ((IEditorPanel) _subEditor).PanelText = GlobalName;
          }
        }
      }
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


    public SourcesEnum SourcesEnum { get; set; }

    /// <summary>
    /// Returns exactly one brick description for the cell. Its ReturnType comes from the sub-editor
    /// and throws if that is missing.
    /// </summary>
    public override SvoBrickInfo[] GetEditorsForBrickDefinition()
    {
      var results = new List<SvoBrickInfo>();
      var cell = this;
      results.Add(new SvoBrickInfo
      {
        DisplayName = cell.GlobalName ?? cell.BrickTooltip ?? new MultiLangString("NoName"),
        MultiToolTip = cell.BrickTooltip,
        TargetString = cell.GlobalTarget,
        BrickName = cell.BrickName,
        IsBrickInVisible = cell.IsBrickInVisible,
        BrickInternName = cell.BrickInternName,
        ReturnType = cell.ReturnType
      });
      return results.ToArray();
    }


    public override string IconImageString
    {
      get { return ""; }
    }

    public override bool HasHeader
    {
      get { return false; }
    }

    /// <summary>
    /// The copy gets no SubEditor, so GlobalDefaultValue is copied verbatim and the
    /// UiGlobalDefaultValue assignment has no effect. With setTargetStrings false, the clone's
    /// target is "" instead of a new GUID.
    /// </summary>
    public Cell CloneCell(bool setTargetStrings)
    {
      return new Cell()
      {
        BrickName = BrickName,
        BrickTooltip = (MultiLangString)BrickTooltip.Clone(),
        EditorIndex = EditorIndex,
        GlobalDefaultValue = GlobalDefaultValue,
        GlobalName = (MultiLangString)GlobalName.Clone(),
        GlobalTarget = setTargetStrings ? GlobalTarget : "",
        IsBrickInVisible = IsBrickInVisible,
        IsSecure = IsSecure,
        SourcesEnum = SourcesEnum,
        UiGlobalDefaultValue = UiGlobalDefaultValue
      };
    }
  }
}
