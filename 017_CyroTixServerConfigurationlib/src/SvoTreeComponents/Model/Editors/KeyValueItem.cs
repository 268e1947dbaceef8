using System;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    /// <summary>
    /// One default key/value pair of a key value list editor.
    /// </summary>
    [Serializable]
    public class KeyValueItem
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
