/*
 * A concurrent license subtype that adds no members of its own.
 */
namespace CyroTix.Toolkit.License.Concurrent
{
    public class ConcurrentGenericLicense : ConcurrentLicense
    {
    }
}
