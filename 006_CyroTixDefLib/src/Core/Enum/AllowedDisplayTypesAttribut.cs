using System;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Core.Enum
{
    /// <summary>
    /// Names the field types a display type may be used with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AllowedDisplayTypesAttribut : Attribute
    {
        public AllowedDisplayTypesAttribut(params FieldType[] fieldTypes)
        {
            FieldTypes = fieldTypes;
        }

        public FieldType[] FieldTypes { get; }
    }
}
