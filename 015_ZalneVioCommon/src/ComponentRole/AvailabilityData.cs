/*
 * Serializable record of one component-to-role assignment: its row id, the component, the role,
 * and the table the component was found in.
 */
using System;

namespace ZalneVio.Common.ComponentRole
{
    [Serializable]
    public class AvailabilityData
    {
        public AvailabilityData()
        {
        }

        public AvailabilityData(Guid id, Guid componentId, Guid roleId)
        {
            Id = id;
            ComponentId = componentId;
            RoleId = roleId;
        }

        public Guid Id { get; set; }
        public Guid ComponentId { get; set; }
        public Guid RoleId { get; set; }
        /// <summary>
        /// Not filled by the three-argument constructor; set it separately, as
        /// CreateAvailabilityDataList does.
        /// </summary>
        public string ComponentTableName { get; set; }
    }
}
