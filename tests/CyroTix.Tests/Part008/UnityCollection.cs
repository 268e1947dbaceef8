using Xunit;

namespace CyroTix.Tests.Part008
{
    /// <summary>
    /// Tests that use the static UnityBase container or thread bound tokens run one after another.
    /// </summary>
    [CollectionDefinition(Name)]
    public class UnityCollection
    {
        public const string Name = "Part008 UnityBase";
    }
}
