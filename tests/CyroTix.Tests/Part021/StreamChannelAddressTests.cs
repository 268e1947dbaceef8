using System.Net.Sockets;
using CyroTix.Server.Network.Lib.Channel.Impl;
using Xunit;

namespace CyroTix.Tests.Part021
{
    public class StreamChannelAddressTests
    {
        /// <summary>
        /// Bracketed and bare IPv6 both parse. Without a port the default 17000 applies.
        /// Surrounding spaces are trimmed, and a plain host name counts as InterNetwork.
        /// </summary>
        [Theory]
        [InlineData("[fe80::1]:1234", "fe80::1", 1234, AddressFamily.InterNetworkV6)]
        [InlineData("[fe80::1]", "fe80::1", 17000, AddressFamily.InterNetworkV6)]
        [InlineData("fe80::1", "fe80::1", 17000, AddressFamily.InterNetworkV6)]
        [InlineData(" myhost:10000 ", "myhost", 10000, AddressFamily.InterNetwork)]
        [InlineData("myhost", "myhost", 17000, AddressFamily.InterNetwork)]
        public void AddressesAreSplitIntoHostPortAndFamily(string address, string host, int port, AddressFamily family)
        {
            var parsed = StreamBasedCommunicationChannel.ParseIpAddress(address);
            Assert.Equal(host, parsed.Item1);
            Assert.Equal(port, parsed.Item2);
            Assert.Equal(family, parsed.Item3);
        }

        [Fact]
        public void HostAndPortAreJoinedBackWithBracketsForIpv6()
        {
            Assert.Equal("[fe80::1]:5", StreamBasedCommunicationChannel.ConcatHostAndPort("fe80::1", "5"));
            Assert.Equal("myhost:5", StreamBasedCommunicationChannel.ConcatHostAndPort("myhost", "5"));
            // A null port gives the host alone, with no trailing colon.
            Assert.Equal("myhost", StreamBasedCommunicationChannel.ConcatHostAndPort("myhost", null));
        }
    }
}
