using System.IO;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.Formatter;
using Xunit;

namespace CyroTix.Tests.Part019
{
    public class ChangeRangeExceptionTests
    {
        [Fact]
        public void ChangeRangeException_KeepsItsMessageOverTheWire()
        {
            var ms = new MemoryStream();
            // Written and read with the same formatter the wire uses, so Message survives the
            // round trip, and Lang carries the same text.
            ValueFormatterFactory.Write(ms, new ChangeRangeException("Keine Änderungen ohne ChangeRange"));
            ms.Position = 0;

            var back = (ChangeRangeException)ValueFormatterFactory.Read(ms);

            Assert.Equal("Keine Änderungen ohne ChangeRange", back.Message);
            Assert.Equal("Keine Änderungen ohne ChangeRange", back.Lang);
        }
    }
}
