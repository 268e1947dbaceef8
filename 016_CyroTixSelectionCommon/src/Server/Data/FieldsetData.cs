namespace CyroTix.Selection.Common.Server.Data
{
    using System;
    using System.Xml.Serialization;

    using DefLib.Access.FieldIdentifier;

    using CyroTix.MultiLang;
    using CyroTix.Selection.Common.Components;
    using CyroTix.Selection.Common.Components.Impl;

    /// <summary>
    /// The fieldset data.
    /// </summary>
    [Serializable]
    public class FieldsetData 
    {
    }
}
