using Xunit;

namespace CyroTix.Tests.Part008
{
    /// <summary>
    /// Tests that replace the static UnityBase container or read the thread/client token run one
    /// after another and apart from all other tests.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class UnityCollection
    {
        public const string Name = "Part008 UnityBase";
    }
}
