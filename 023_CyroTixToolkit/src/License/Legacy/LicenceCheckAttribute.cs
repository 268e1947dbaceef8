/*
 * Attribute carrying one FeatureEnum, which is set by its constructor and read through OppFeature.
 */
using System;

namespace CyroTix.Toolkit.License.Legacy
{
    public class LicenceCheckAttribute : Attribute
    {
        public FeatureEnum OppFeature { get; }

        public LicenceCheckAttribute(FeatureEnum oppFeature)
        {
            OppFeature = oppFeature;
        }
    }
}
