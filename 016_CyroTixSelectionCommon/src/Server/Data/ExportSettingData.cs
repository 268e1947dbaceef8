namespace CyroTix.Selection.Common.Server.Data
{
    using System;

    using JetBrains.Annotations;

    using CyroTix.Selection.Common.Exceptions;

    /// <summary>
    /// The export setting data.
    /// </summary>
    [Serializable]
    public class ExportSettingData
    {
    }
}
