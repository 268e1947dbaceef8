namespace CyroTix.Selection.Common.Server.Data
{
    using System;
    using System.Xml.Serialization;

    using CyroTix.MultiLang;
    using CyroTix.Selection.Common.Components;

    /// <summary>
    /// The free sql rule data.
    /// </summary>
    [Serializable]
    public class FreeSqlRuleData
    {
    }
}
