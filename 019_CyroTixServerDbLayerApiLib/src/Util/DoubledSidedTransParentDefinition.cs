/*
 * Serializable parent definition that adds a second set of mandant id, table number, unique id and
 * object id to TransParentDefinition.
 */
using System;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
    [Serializable]
    public class DoubledSidedTransParentDefinition : TransParentDefinition
    {
        public int XMandantId { get; set; }

        public int XDefDbTableNo { get; set; }

        public Guid XUniqueId { get; set; }

        public string XObjectId { get; set; }
    }
}
