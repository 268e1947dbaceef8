/*
 * Serializable pair of a package id and its import options source text; the setters are private,
 * so values come only from the two-argument constructor.
 */
using CyroTix.Framework.Serialization;
using System;

namespace CyroTix.Package.Structure
{
    [Serializable]
    [LanronoSerializable]
    public class PackageImportOptionSource
    {
        public PackageImportOptionSource() { }

        public PackageImportOptionSource(int pkgId, string source)
        {
            PackageId = pkgId;
            OptionsSource = source;
        }

        public int PackageId { get; private set; }
        public string OptionsSource { get; private set; }
    }
}
