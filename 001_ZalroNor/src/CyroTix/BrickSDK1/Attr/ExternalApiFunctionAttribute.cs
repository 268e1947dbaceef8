/*
 * Marks an action as an API function, carrying a required display name, optional English and
 * German descriptions of it and its return value, a category, and whether it appears in the
 * category tree.
 */
using System;

namespace CyroTix.BrickSDK1.Attr
{
    /// <summary>
    ///     Attribute to be attached to an action to declare it as API-Function.
    /// </summary>
    [Serializable]
    public class ExternalApiFunctionAttribute : Attribute
    {
        public ExternalApiFunctionAttribute(string displayName, bool isVisibleInCategoryTree = true)
        {
            DisplayName = displayName;
            // Visibility defaults to true through the optional parameter and can still be changed
            // through the settable property.
            IsVisibleInCategoryTree = isVisibleInCategoryTree;
        }

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string DescriptionDe { get; set; }
        public string ReturnDescription { get; set; }
        public string ReturnDescriptionDe { get; set; }
        public bool IsVisibleInCategoryTree { get; set; }
        public string Category { get; set; }
    }
}
