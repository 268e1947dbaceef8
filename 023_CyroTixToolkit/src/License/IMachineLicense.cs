using System.Collections.Generic;

namespace CyroTix.Toolkit.License
{
    /// <summary>
    /// License bound to the machine, adding features (by <see cref="FeatureEnum"/> name) to the installation's license.
    /// </summary>
    public interface IMachineLicense
    {
        /// <summary>
        /// Names of the features the machine license enables.
        /// </summary>
        IEnumerable<string> Features { get; }
    }

    /// <summary>
    /// The machine license of a machine without one: it enables no feature.
    /// </summary>
    public class EmptyMachineLicense : IMachineLicense
    {
        /// <inheritdoc />
        public IEnumerable<string> Features => new string[0];
    }
}
