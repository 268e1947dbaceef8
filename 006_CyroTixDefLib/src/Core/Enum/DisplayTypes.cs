using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Core.Enum
{
    /// <summary>
    /// Attributes limit each display type to field types; CheckBox also allows DefCat.
    /// </summary>
    public enum DisplayTypes
    {
        Default = 0,

        /// <summary>
        /// Not set, so the field's own display type applies; the same value as Default.
        /// </summary>
        NA = Default,

        /// <summary>
        /// Not known, so the field's own display type applies; the same value as Default.
        /// </summary>
        Unknown = Default,

        [AllowedDisplayTypesAttribut(FieldType.Bool, FieldType.DefCat)]
        CheckBox = 1,

        [AllowedDisplayTypesAttribut(FieldType.Bool)]
        ToggleButton = 2,

        [AllowedDisplayTypesAttribut(FieldType.Bool)]
        SwitchButton = 3
        
    }
}
