/*
 * Serializable pair of a package id and the ids of the packages it depends on; the setters are
 * private, and the parameterless constructor leaves them at 0 and null.
 */
using CyroTix.Framework.Serialization;
using System;
using System.Diagnostics;

namespace CyroTix.Package.Structure
{
    [Serializable]
    [DebuggerDisplay("PackageDependency: {PackageId}")]
    [LanronoSerializable]
    public class PackageDependency
    {
        public PackageDependency() { }

        public PackageDependency(int packageId, int[] dependsOn)
        {
            PackageId = packageId;
            DependendsOn = dependsOn;
        }

        public int PackageId { get; private set; }
        public int[] DependendsOn { get; private set; }
    }
}
