namespace CyroTix.Selection.Common.Server.Data
{
    using System;

    /// <summary>
    /// An outputset for a selection
    /// Defines which fields should be exported and which computationtype is used for these fields
    /// </summary>
    [Serializable]
    public class OutputsetData
    {
    }
}
