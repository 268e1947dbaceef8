/*
 * Lets an object expose a settable FieldTags value through one Tags property.
 */
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Core.Db
{
    public interface ITagable
    {
        FieldTags Tags { get; set; }
    }
}
