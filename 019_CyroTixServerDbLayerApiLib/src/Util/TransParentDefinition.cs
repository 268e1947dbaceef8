/*
 * Extends ParentDefinition with a single serializable string property, ObjCatId.
 */
using System;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
    [Serializable]
    public class TransParentDefinition : ParentDefinition
    {
        public String ObjCatId { get; set; }
    }
}
