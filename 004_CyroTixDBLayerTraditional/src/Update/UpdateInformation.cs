/*
 * Collects update steps by reflecting over the cyrotix.update.lib assembly and groups them by the
 * version in their UpdateAttribute. UpdateResolver.Resolve builds an UpdateInformation once, with
 * steps in a SortedDictionary ordered by version and a hash over every step's Guid, and returns
 * the cached instance afterwards. InstallationInfo.CheckInstall compares that hash with the one
 * stored in info.xml.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using CyroTix.DBLayer.Traditional.Update.Step;
using CyroTix.Toolkit.Server;
using CyroTix.Toolkit.Util;

namespace CyroTix.DBLayer.Traditional.Update
{
    [Serializable]
    public sealed class UpdateInformation
    {
        public UpdateInformation(SortedDictionary<LhVersion, IUpdateStep[]> updatesteps, string hash)
        {
            UpdateSteps = updatesteps;
            Hash = hash;
        }

        public SortedDictionary<LhVersion, IUpdateStep[]> UpdateSteps { get; set; }
        public string Hash { get; set; }
    }

    public static class UpdateResolver
    {
        public static UpdateInformation Resolve(string installId)
        {
            // Built once and kept in _updates; later calls return the same object without scanning
            // again.
            if (_updates != null)
            {
                return _updates;
            }

            var updates = new SortedDictionary<LhVersion, IUpdateStep[]>();

            // Find all types with Update-Attribute and add it into the sorted list
            var tyIUpdateStep = typeof (IUpdateStep);
            var types = Assembly.Load("cyrotix.update.lib").GetTypes();
            var updatelibTypes = new Dictionary<LhVersion, List<Type>>();
            var sb = new StringBuilder();
            foreach (var ty in types)
            {
                // Types implementing IUpdateStep, other than the interface itself, count only if
                // they carry UpdateAttribute; the first attribute returned decides the version.
                if (tyIUpdateStep.IsAssignableFrom(ty) && ty != tyIUpdateStep)
                {
                    var attrib = ty.GetCustomAttributes(typeof(UpdateAttribute), true);
                    if (attrib.Length == 0) continue;
                    var ua = (UpdateAttribute) attrib[0];
                    if (updatelibTypes.ContainsKey(ua.Version))
                    {
                        updatelibTypes[ua.Version].Add(ty);
                    }
                    else
                    {
                        updatelibTypes.Add(ua.Version, new List<Type> {ty});
                    }
                    // Guids are appended in the order GetTypes yields the types, so the hash
                    // depends on both the set of steps and that order.
                    sb.Append(ua.Guid);
                }
            }

            foreach (var kvp in updatelibTypes)
            {
                var steps = new IUpdateStep[kvp.Value.Count];

                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    // Each step needs a public parameterless constructor, and steps of one version
                    // keep the order they were found in. Example: A and B tagged 5.1 and C tagged
                    // 5.2 give {5.1: [A, B], 5.2: [C]}.
                    steps[i] = Activator.CreateInstance(kvp.Value[i]) as IUpdateStep;
                }

                updates.Add(kvp.Key, steps);
            }

            _updates = new UpdateInformation(updates, Util.ComputeHash(sb.ToString()));

            return _updates;
        }

        private static UpdateInformation _updates;
    }

    public class UpdateAttribute : Attribute
    {
        /// <summary>
        /// Both strings are parsed when the attribute is read; new Guid throws FormatException on a
        /// malformed guid string.
        /// </summary>
        public UpdateAttribute(string version, string guid)
        {
            Version = new LhVersion(version);
            Guid = new Guid(guid);
        }

        public LhVersion Version { get; set; }
        public Guid Guid { get; set; }
    }
}
