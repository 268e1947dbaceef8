namespace CyroTix.Selection.Common.Server.Data
{
    using System;

    using JetBrains.Annotations;


    /// <summary>
    /// The combi selection data.
    /// </summary>
    [Serializable]
    public class CombiSelectionData
    {
    }
}
