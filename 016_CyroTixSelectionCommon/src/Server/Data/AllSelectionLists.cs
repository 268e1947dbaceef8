namespace CyroTix.Selection.Common.Server.Data
{
    using System;
    using System.Collections.Generic;

    using CyroTix.Framework.Serialization;

    /// <summary>
    /// class with all selections, fieldsets, filtersets and outputsets.
    /// </summary>
    [Serializable]
    [LanronoSerializable]
    public class AllSelectionLists
    {
        /// <summary>
        /// Each list is a public field with no initializer, so on a fresh instance, or after
        /// deserializing with an element missing, any of the four can be null.
        /// </summary>
        public List<FieldsetData> FieldsetList;

        public List<FiltersetData> FiltersetList;

        public List<OutputsetData> OutputsetList;

        public List<SelectionData> SelectionList;
    }
}
