/*
 * Serializable record pairing a package id with its web service configurations; the setters are
 * private, so values come only from the two-argument constructor.
 */
using CyroTix.Framework.Serialization;
using System;

namespace CyroTix.Package.Structure
{
    [Serializable]
    [LanronoSerializable]
    public class PackageWebserviceConfig
    {
        public PackageWebserviceConfig() { }

        public PackageWebserviceConfig(int pkgId, CyroTix.Package.Package.WebServiceConfig[] configs)
        {
            PackageId = pkgId;
            Configs = configs;
        }

        public int PackageId { get; private set; }
        public CyroTix.Package.Package.WebServiceConfig[] Configs { get; private set; }
    }
}
