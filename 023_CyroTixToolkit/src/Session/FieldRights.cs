using System;

namespace CyroTix.Toolkit.Session
{
    /// <summary>
    /// Represents rights on single fields.
    /// </summary>
    [Flags]
    public enum FieldRights
    {
        /// <summary>
        /// No rights.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Right to see the field's value.
        /// </summary>
        Read = 0x1,
        /// <summary>
        /// Right to change the field's value.
        /// </summary>
        Write = 0x2,
    }
}
