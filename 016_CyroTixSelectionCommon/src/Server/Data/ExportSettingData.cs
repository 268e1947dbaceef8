namespace CyroTix.Selection.Common.Server.Data
{
    using System;

    using JetBrains.Annotations;


    /// <summary>
    /// The export setting data.
    /// </summary>
    [Serializable]
    public class ExportSettingData
    {
    }
}
