using System;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs
{
    /// <summary>
    /// Kind of editor a table cell holds, stored as the cell's EditorIndex. The selectors take 9
    /// and 10, the indexes SvoUpgrade gives cells it converts to them.
    /// </summary>
    [Serializable]
    public enum EditorType
    {
        BoolEditor = 0,
        ColorEditor = 1,
        DateEditor = 2,
        IntegerEditor = 3,
        NumberEditor = 4,
        TermsEditor = 5,
        TextEditor = 6,
        FidSelectorEditor = 7,
        TransNumberEditor = 8,
        StringSelectorEditor = 9,
        IntSelectorEditor = 10
    }
}
