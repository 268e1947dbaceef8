/*
 * License adapter type for the concurrent model.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using CyroTix.Framework.Colors;
using CyroTix.Framework.Serialization;

namespace CyroTix.Toolkit.License.Concurrent
{
    public class ConcurrentLicense : LicenseAdapter
    {
        /// <summary>
        /// InnerMerge is called with ConcurrentLicense as its type argument, which ties the merge
        /// to this type.
        /// </summary>
        public override ILicense Merge(ILicense otherLicense)
        {
            return InnerMerge<ConcurrentLicense>(otherLicense);
        }
    }
}
