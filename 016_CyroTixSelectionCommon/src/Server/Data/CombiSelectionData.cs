namespace CyroTix.Selection.Common.Server.Data
{
    using System;

    using JetBrains.Annotations;

    using CyroTix.Selection.Common.Exceptions;

    /// <summary>
    /// The combi selection data.
    /// </summary>
    [Serializable]
    public class CombiSelectionData
    {
    }
}
