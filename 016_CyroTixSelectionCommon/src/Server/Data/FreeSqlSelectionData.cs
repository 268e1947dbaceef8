namespace CyroTix.Selection.Common.Server.Data
{
    using System;

    using CyroTix.MultiLang;
    using CyroTix.Selection.Common.Components;

    /// <summary>
    /// A free sql selection
    /// </summary>
    [Serializable]
    public class FreeSqlSelectionData
    {
    }
}
