/*
 * Parses, stores and orders four-part product versions (version number, update step, feature set,
 * build number). Every constructor ends in a Set overload that fills the four properties. A major
 * of 10 with a second part of 0 is remapped, because V10 numbers carry the real release in the
 * fourth part. Equality and all relational operators rest on CompareTo, and ToString(true) writes
 * a ".X.X" form that the string constructor reads back.
 */
using System;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Util;

namespace CyroTix.Toolkit.Server
{
    [Serializable]
    #region EXAMPLE 9.17.2.0
    // In this example:
    // VersionNo = 9
    // UpdateStep = 17
    // FeatureSet = 2
    // BuildNo = 0
    #endregion

    public class LhVersion : IComparable<LhVersion>
    {
        public LhVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                // A null or empty string falls back to the product version reported by the
                // toolkit's Util class.
                Set(Util.Util.GetProductVersion());
            }
            else if (version.StartsWith("10.0.X."))
            {
                // V10 starts with 10.0.X.xx where xx is actual release
                var release = version.Tail('.', 3);
                // A non-numeric release throws here, unlike the general path below, where
                // unparsable parts quietly become 0.
                if (release.IsNumeric(false))
                {
                    Set(10, int.Parse(release), 0, 0);
                }
                else
                {
                    throw new Exception("Unrecognized Version " + version);
                }
            }
            else
            {
                var versionArray = version.Split(new[] { "." }, StringSplitOptions.None);
                int versionNo = 0, updateStep = 0, featureSet = 0, buildNo = 0;
                switch (versionArray.Length)
                {
                    default:
                    case 4:
                        int.TryParse(versionArray[3], out buildNo);
                        goto case 3;
                    case 3:
                        int.TryParse(versionArray[2], out featureSet);
                        goto case 2;
                    case 2:
                        int.TryParse(versionArray[1], out updateStep);
                        goto case 1;
                    case 1:
                        int.TryParse(versionArray[0], out versionNo);
                        break;
                    case 0:
                        break;
                }

                // If version ends with ".X.X", do not use featureSet and buildNo
                if (version.EndsWith(".X.X"))
                {
                    featureSet = 0;
                    buildNo = 0;
                }
                Set(versionNo, updateStep, featureSet, buildNo);
            }
        }

        public LhVersion(LhVersion version)
        {
            Set(version);
        }

        public LhVersion(Version version)
        {
            Set(version);
        }

        private void Set(Version version)
        {
            if (version.Major == 10 && version.Minor == 0)
            {
                VersionNo = 10;
                UpdateStep = version.Revision;
                FeatureSet = version.Build;
                BuildNo = 0;
            }
            else
            {
                VersionNo = version.Major;
                UpdateStep = version.Minor;
                FeatureSet = version.Build;
                BuildNo = version.Revision;
            }
        }

        private void Set(LhVersion version)
        {
            Set(version.VersionNo, version.UpdateStep, version.FeatureSet, version.BuildNo);
        }

        private void Set(int versionNo, int updateStep, int featureSet, int buildNo)
        {
            // V10 starts as 10.0.X.x and not 10.x.x.0
            if (versionNo == 10 && updateStep == 0)
            {
                VersionNo = 10;
                UpdateStep = buildNo;
                FeatureSet = featureSet;
                BuildNo = 0;
            }
            else
            {
                VersionNo = versionNo;
                UpdateStep = updateStep;
                FeatureSet = featureSet;
                BuildNo = buildNo;
            }
        }

        public int VersionNo { get; private set; }
        public int UpdateStep { get; private set; }
        public int FeatureSet { get; private set; }
        public int BuildNo { get; private set; }

        public int CompareTo(LhVersion other)
        {
            if (other == null) return 1;

            var compareVersions = VersionNo.CompareTo(other.VersionNo);
            if (compareVersions != 0) return compareVersions;

            var compareUpdateSteps = UpdateStep.CompareTo(other.UpdateStep);
            if (compareUpdateSteps != 0) return compareUpdateSteps;

            var compareFeatureSets = FeatureSet.CompareTo(other.FeatureSet);
            if (compareFeatureSets != 0) return compareFeatureSets;

            return BuildNo.CompareTo(other.BuildNo);
        }

        public static bool operator ==(LhVersion v1, LhVersion v2)
        {
            // Both null counts as equal, and only a null left side needs this check, because
            // Equals handles a null argument by returning false.
            if (v1 is null) return v2 is null;

            return v1.Equals(v2);
        }

        public static bool operator >(LhVersion v1, LhVersion v2)
        {
            // The operands are swapped, so here a null right operand is the one that throws in
            // operator <.
            return v2 < v1;
        }

        public static bool operator >=(LhVersion v1, LhVersion v2)
        {
            return v2 <= v1;
        }

        public static bool operator !=(LhVersion v1, LhVersion v2)
        {
            return !(v1 == v2);
        }

        public static bool operator <(LhVersion v1, LhVersion v2)
        {
            // A null left operand throws, while a null right operand gives false, because
            // CompareTo ranks null lowest.
            return v1 is null
                ? throw new ArgumentNullException(nameof(v1))
                : v1.CompareTo(v2) < 0;
        }

        public static bool operator <=(LhVersion v1, LhVersion v2)
        {
            return v1 is null
                ? throw new ArgumentNullException(nameof(v1))
                : v1.CompareTo(v2) <= 0;
        }

        public override bool Equals(object obj)
        {
            // Equality is defined by CompareTo, so it always agrees with the ordering operators.
            return obj is LhVersion ver && CompareTo(ver) == 0;
        }

        public override int GetHashCode()
        {
            // Equal versions have identical fields and therefore equal hashes, which keeps the
            // hash consistent with Equals.
            return VersionNo.GetHashCode()
                   ^ UpdateStep.GetHashCode()
                   ^ FeatureSet.GetHashCode()
                   ^ BuildNo.GetHashCode();
        }

        public override string ToString()
        {
            return $"{VersionNo}.{UpdateStep}.{FeatureSet}.{BuildNo}";
        }

        public string ToString(bool bUpdateStepOnly)
        {
            return bUpdateStepOnly ? $"{VersionNo}.{UpdateStep}.X.X"
                : $"{VersionNo}.{UpdateStep}.{FeatureSet}.{BuildNo}";
        }
    }
}
