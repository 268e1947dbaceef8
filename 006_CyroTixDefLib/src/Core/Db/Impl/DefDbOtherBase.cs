/*
 * Table definition whose internal fields are exactly DefDb's shared common fields, with nothing
 * table-specific added.
 */
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.Db.Impl
{
    [LanronoSerializable]
    public class DefDbOtherBase : DefDb
    {
        [XmlIgnore]
        public override Field[] InternalFields => CommonInternalFields;

        public override DefDb Copy()
        {
            return null;
        }
    }
}
