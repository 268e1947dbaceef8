using System;
using System.Collections.Generic;
using System.IO;
using CyroTix.Server.Network.Lib.Formatter;
using Xunit;
using WF = CyroTix.Server.Network.Lib.Formatter.WaveFormatter.WaveFormatter;

namespace CyroTix.Tests.Part021
{
    public class WaveFormatterTests
    {
        public class Node
        {
            public string Name;
            public int Count;
            public Node Next;
            public int[] Values;
            public List<string> Tags;
            public Dictionary<string, int> Map;
            public DateTime When;
            public Guid Id;
            public object Boxed;
        }

        /// <summary>
        /// Each read returns at most 3 bytes, so the deserializer must keep reading until every
        /// value is complete.
        /// </summary>
        private class FewBytesPerReadStream : MemoryStream
        {
            public FewBytesPerReadStream(byte[] data) : base(data) { }
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 3));
            public override int Read(Span<byte> buffer) => base.Read(buffer.Slice(0, Math.Min(buffer.Length, 3)));
        }

        private static object RoundTrip(object o)
        {
            var ms = new MemoryStream();
            ValueFormatterFactory.Write(ms, o);
            ms.Position = 0;
            return ValueFormatterFactory.Read(ms);
        }

        [Fact]
        public void ObjectGraphRoundTripKeepsValuesAndReferences()
        {
            // The non-ASCII name tests string encoding, and the boxed long must come back as a
            // long, not an int.
            var a = new Node { Name = "ä-Text", Count = 7, Values = new[] { 1, 2, 3 }, Tags = new List<string> { "x", "y" },
                Map = new Dictionary<string, int> { { "k", 5 } }, When = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), Id = Guid.NewGuid(), Boxed = 12L };
            // This closes the cycle a → b → a, so the formatter must track references instead of
            // recursing forever.
            a.Next = new Node { Name = "b", Next = a };

            var r = (Node)RoundTrip(a);

            Assert.Equal("ä-Text", r.Name);
            Assert.Equal(7, r.Count);
            Assert.Equal(new[] { 1, 2, 3 }, r.Values);
            Assert.Equal(new List<string> { "x", "y" }, r.Tags);
            Assert.Equal(5, r.Map["k"]);
            Assert.Equal(a.When, r.When);
            Assert.Equal(a.Id, r.Id);
            Assert.Equal(12L, r.Boxed);
            Assert.Equal("b", r.Next.Name);
            // Reference identity is kept, not just equal values.
            Assert.Same(r, r.Next.Next);
        }

        [Fact]
        public void NullAndPrimitiveRoundTrip()
        {
            Assert.Null(RoundTrip(null));
            Assert.Equal("abc", RoundTrip("abc"));
            Assert.Equal(DayOfWeek.Friday, RoundTrip(DayOfWeek.Friday));
        }

        [Fact]
        public void StreamDeliveringFewBytesPerReadGivesSameValues()
        {
            var sent = new object[] { "ein längerer Text", new byte[] { 1, 2, 3, 4, 5, 6, 7 }, 1.25d, 2.5f, "Ende" };
            var ms = new MemoryStream();
            WF.Serialize(ms, sent);

            Assert.Equal(sent, (object[])WF.Deserialize(new FewBytesPerReadStream(ms.ToArray())));
        }

        [Fact]
        public void WrongVersionIsRejected()
        {
            var ms = new MemoryStream();
            WF.Serialize(ms, "x");
            ms.Position = 0;
            // The first byte carries the format version, and an unknown value must make
            // Deserialize throw.
            ms.WriteByte(99);
            ms.Position = 0;
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => WF.Deserialize(ms));
        }
    }
}
