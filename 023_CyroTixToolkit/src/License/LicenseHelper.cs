/*
 * Holds static licensing lookups. These are fixed id arrays, a map from some of those ids to
 * related id lists, range tests on table and package numbers, and a certificate read once from an
 * embedded resource and then cached. It also merges two per-table dictionaries and resolves the
 * machine license through UnityBase, falling back to an empty license. The only shared state is
 * the cached certificate, and no method needs another to be called first.
 */
namespace CyroTix.Toolkit.License
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using Framework.Unity;

    /// <summary>
    /// Provides utility methods for licensing
    /// </summary>
    public static class LicenseHelper
    {
        /// <summary>
        /// All pre-defined system packages
        /// </summary>
        public static readonly int[] SystemPackages = {
                0,
                1001,
                1003,
                1004,
                1005,
                1006,
                1007,
                1009,
                1011,
                1012,
                1014,
                1017,
                1020,
                1022,
                1023,
                1025,
                1027,
                1028,
                1029,
                1030,
                1031,
                1032,
                1033,
                1039,
                1044,
                1046,
                1052,
                1056,
                1062,
                1065,
                1066,
                1067,
                1069,
                1070,
                1074,
                1079,
                1081,
                1083,
                1084,
                1101,
                1125,
                1134,
                1138,
                1142,
                1143,
                1145,
                1197,
                1209,
                1213,
                1226,
                1229,
                1230,
                1244,
                1245,
                1246,
                1268,
                1329,
                1339,
                1350,
                1358,
                1359,
                1361,
                1414,
                1447,
                1508,
                1542,
                1553,
            };

        /// <summary>
        /// None of these four ids appears in SystemPackages, so a package can't be in both arrays.
        /// </summary>
        public static readonly int[] ExcludedPackages = {
                1024,
                1064,
                1068,
                1240,
            };

        /// <summary>
        /// Nine consecutive ids from 1 to 9, disjoint from SystemPackages, whose lowest non-zero id
        /// is 1001.
        /// </summary>
        public static readonly int[] CustomerPackages = {
                1,
                2,
                3,
                4,
                5,
                6,
                7,
                8,
                9,
            };

        /// <summary>
        /// Every key in SystemObjectCatalogTranses that isn't in SystemCatalogs is one of these
        /// ids: 86, 103 to 107 and 126.
        /// </summary>
        public static readonly int[] SystemObjects = {
                86,
                103,
                104,
                105,
                106,
                107,
                114,
                126,
                1339,
                2512,
                2747,
            };

        public static readonly int[] SystemCatalogs = {
                20,
                25,
                26,
                27,
                29,
                30,
                31,
                32,
                34,
                35,
                39,
                48,
                50,
                51,
                60,
                65,
                134,
                136,
                163,
                164,
                165,
                166,
                167,
                351,
                354,
                357,
                440,
                465,
                466,
                469,
                493,
                494,
                495,
                496,
                497,
                499,
                600,
                617,
                662,
                663,
                671,
                781,
                841,
                1298,
                1329,
                1483,
                1748,
                2045,
                2072,
                2074,
                2413,
                2537,
                2540,
            };

        /// <summary>
        /// Every key is an id from SystemObjects or SystemCatalogs, mapped to a list of further
        /// ids. Looking up an id that has no entry through the indexer throws KeyNotFoundException,
        /// so use TryGetValue for ids that may be absent.
        /// </summary>
        public static readonly Dictionary<int, int[]> SystemObjectCatalogTranses = new Dictionary<int, int[]>
        {
            { 27, new int[] {15, 355, 445, 467, 468, 490, 492} },
            { 65, new int[] {2414} },
            { 86, new int[] {349, 358} },
            { 103, new int[] {3, 5, 6, 9} },
            { 104, new int[] {3, 5, 6, 9} },
            { 105, new int[] {3, 5, 6, 9} },
            { 106, new int[] {3, 5, 6, 9, 840} },
            { 107, new int[] {3, 5, 6, 9} },
            { 126, new int[] {355, 360, 439, 445, 467, 468} },
            { 351, new int[] {352} },
            { 841, new int[] {844} },
            { 2072, new int[] {2073} },
            { 2074, new int[] {2073, 2075} },
            { 2413, new int[] {2414, 2628} },
            { 2537, new int[] {2538, 2539} },
            { 2540, new int[] {2541} },
        };

        /// <summary>
        /// Holds the same nine values as CustomerPackages, as a separate array instance.
        /// </summary>
        public static readonly int[] UserPackages = {
            1,
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9
        };

        /// <summary>
        /// Null until the first GetWaveCertificate call, after which that method returns this
        /// instance. It is volatile so that a thread reading it sees a fully published reference.
        /// </summary>
        private static volatile X509Certificate2 _waveCertificate;

        /// <summary>
        /// Provides a way to check if table is one of the predefined demo tables
        /// </summary>
        /// <param name="tblNo">Table FID</param>            
        /// <returns>true if it is demo table</returns>
        public static bool IsDemoTestTable(int tblNo)
        {
            // Both bounds are inclusive: 500 and 599 count as demo tables, while 499 and 600
            // don't.
            if (tblNo >= 500 && tblNo <= 599)
                return true;

            return false;
        }

        private const int BimTablesBaseFid = 80000;
        private const int BimTablesTopFid = 89999;

        private const int IfcTablesBaseFid = 100000;
        private const int IfcTablesTopFid = 109999;

        /// <summary>
        /// Provides a way to check if table is one of the predefined BIM or IFC tables
        /// </summary>
        /// <param name="tblNo">Table FID</param>            
        /// <returns>true if it is BIM or IFC table</returns>
        public static bool IsBimTable(int tblNo)
        {
            // Both ranges are inclusive. For example, 80000 and 109999 match, but 90000 through
            // 99999 fall between the ranges and return false.
            if (tblNo >= BimTablesBaseFid && tblNo <= BimTablesTopFid)
                return true;

            if (tblNo >= IfcTablesBaseFid && tblNo <= IfcTablesTopFid)
                return true;

            return false;
        }

        /// <summary>
        /// Provides a way to check if package is one of the predefined demo packages
        /// </summary>
        /// <param name="pkgId">Package Id</param>
        /// <returns>true if it is a demo package</returns>
        public static bool IsDemoPackage(int pkgId) { return pkgId >= 900 && pkgId < 998; }

        /// <summary>
        /// Loads the certificate embedded in the assembly resources and caches it
        /// </summary>
        /// <returns>The embedded certificate.</returns>
        public static X509Certificate2 GetWaveCertificate()
        {
            // The field is copied into a local so the null test and the return use the same
            // reference.
            var tmp = _waveCertificate;
            if (tmp != null)
                return tmp;

            // If two threads find the cache empty at the same time, each loads the resource and
            // builds its own certificate. The later assignment replaces the earlier one in the
            // cache, and each caller still gets the certificate it built.
            using (var stream = new MemoryStream())
            {
                using (
                    var myStream =
                        System.Reflection.Assembly.GetExecutingAssembly()
                            .GetManifestResourceStream("CyroTix.Toolkit.Resources.WaveLicense.cer"))
                {
                    // Copies the resource in 32 KB chunks until Read returns zero, because one
                    // Read call isn't required to return the whole stream.
                    var buffer = new byte[32768];
                    while (true)
                    {
                        var read = myStream.Read(buffer, 0, buffer.Length);
                        if (read <= 0)
                            break;

                        stream.Write(buffer, 0, read);
                    }
                }

                // The certificate is built from the complete byte array only after the resource
                // stream is disposed, and it is then cached and returned.
                _waveCertificate = tmp = new X509Certificate2(stream.ToArray(), "");
            }

            return tmp;
        }

        /// <summary>
        /// Merges two dictionaries taking the maximums of the values.
        /// </summary>
        /// <param name="first">The first one</param>
        /// <param name="second">The second one</param>
        /// <returns>Merge of them</returns>
        public static Dictionary<int, int> MergeTableRecordConstraint(Dictionary<int, int> first, Dictionary<int, int> second)
        {
            // Builds a new dictionary and leaves both inputs unchanged. For example, first {1:5,
            // 2:3} and second {2:7, 3:1} give {1:5, 2:7, 3:1}.
            var dict = new Dictionary<int, int>();
            foreach (var pair in first)
            {
                if (second.TryGetValue(pair.Key, out int right))
                    dict[pair.Key] = Math.Max(pair.Value, right);
                else
                    dict[pair.Key] = pair.Value;
            }

            // Keys present in both inputs are set again here to the same maximum already stored by
            // the first loop, so the result doesn't depend on loop order.
            foreach (var pair in second)
            {
                if (first.TryGetValue(pair.Key, out int right))
                    dict[pair.Key] = Math.Max(pair.Value, right);
                else
                    dict[pair.Key] = pair.Value;
            }

            return dict;
        }

        /// <summary>
        /// Merges two dictionaries taking the union of HashSet of the values.
        /// </summary>
        /// <param name="first">The first one</param>
        /// <param name="second">The second one</param>
        /// <returns>Merge of them</returns>
        public static Dictionary<int, HashSet<int>> MergeTableStructure(Dictionary<int, HashSet<int>> first, Dictionary<int, HashSet<int>> second)
        {
            // Each set is copied into a new HashSet, so later changes to the result don't affect
            // the inputs' sets. For example, {1:{2,3}} and {1:{3,4}, 5:{6}} give {1:{2,3,4},
            // 5:{6}}.
            var dict = new Dictionary<int, HashSet<int>>();
            foreach (var pair in first)
            {
                var e = new HashSet<int>();
                dict[pair.Key] = e;
                foreach (var v in pair.Value)
                    e.Add(v);
            }

            foreach (var pair in second)
            {
                // Keys found only in second get a fresh set here. Shared keys reuse the copy made
                // from first, so HashSet's duplicate handling gives the union.
                if (!dict.TryGetValue(pair.Key, out var el))
                {
                    el = new HashSet<int>();
                    dict[pair.Key] = el;
                }

                foreach (var v in pair.Value)
                    el.Add(v);
            }

            return dict;
        }

        /// <summary>
        /// Provides a way to get machine license
        /// </summary>
        /// <returns>Machine license</returns>
        public static IMachineLicense GetMachineLicense()
        {
            // Any exception from resolution is swallowed and replaced by an EmptyMachineLicense,
            // so a failed resolution never throws out of this method.
            try
            {
                return UnityBase.Resolve<IMachineLicense>();
            }
            catch
            {
                return new EmptyMachineLicense();
            }
        }
    }
}
