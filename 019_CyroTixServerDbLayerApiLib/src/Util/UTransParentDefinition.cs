/*
 * Serializable ParentDefinition extension holding the parent's ObjCatUniqueId, table number,
 * TransMandatorId and a nested TransParentDefinition.
 */
using System;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
    [Serializable]
    public class UTransParentDefinition : ParentDefinition
    {
        public Guid ParentObjCatUniqueId { get; set; }

        public int ParentObjCatDefDbTableNo { get; set; }

        public int TransMandatorId { get; set; }

        public TransParentDefinition TransParent { get; set; }
    }
}
