using System;

namespace CyroTix.Toolkit.Session
{
    /// <summary>
    /// A client group (group of mandators) a user is allowed to work in.
    /// </summary>
    [Serializable]
    public class ClientGroup
    {
        /// <summary>
        /// Id of the group.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Name of the group.
        /// </summary>
        public string Name { get; set; }
    }
}
