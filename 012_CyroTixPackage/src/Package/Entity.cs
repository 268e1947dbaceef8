/*
 * Serializable record that ties a Guid to a string Id and a description.
 */
using System;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class Entity
    {
        public Guid Guid { get; set; }

        public string Description { get; set; }

        public string Id { get; set; }
    }
}
