using System;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Access.Attributes
{
    /// <summary>
    /// Attribute later used in defdb mimic
    /// </summary>
    public class FieldTypeAttribute : Attribute
    {
        /// <summary>
        /// Read-only after construction, while ViewFormat can be changed.
        /// </summary>
        public FieldType FieldType { get; }

        public string ViewFormat { get; set; }
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="fieldType">Type of Field</param>
        /// <param name="viewFormat">Viewformat of Field</param>
        public FieldTypeAttribute(FieldType fieldType, string viewFormat = "")
        {
            FieldType = fieldType;
            // Empty by default, not null.
            ViewFormat = viewFormat;
        }
    }
}
