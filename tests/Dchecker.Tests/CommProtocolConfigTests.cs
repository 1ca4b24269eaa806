using Dchecker.CommModule;
using Xunit;

namespace Dchecker.Tests
{
    public class CommProtocolConfigTests
    {
        [Fact]
        public void GetCommandParsesKindBytesChecksumAndReplyLength()
        {
            var sc = new SamplingCommand();
            byte[] cmd = CommProtocolConfigBase.GetCommand("2, 0x04 M 0x41 0x00, 1, 21, 0", ref sc);

            Assert.Equal(new byte[] { 0x04, 0x4D, 0x41, 0x00 }, cmd);
            Assert.Equal(2, sc.CommandKind);
            Assert.True(sc.AddBcc);
            Assert.Equal(21, sc.ResponseLength);
            Assert.False(sc.IgnoreError);
        }

        [Fact]
        public void CheckResponseMatchesPatternWildcardsAndLength()
        {
            string pattern = "@ 0x00 0x* 0x12, 0, 4";

            Assert.True(CommProtocolConfigBase.CheckResponse(pattern, new byte[] { 0x40, 0x00, 0x99, 0x12, 0x55 }));
            Assert.False(CommProtocolConfigBase.CheckResponse(pattern, new byte[] { 0x40, 0x01, 0x99, 0x12 }));
            // A reply shorter than the checked length does not match.
            Assert.False(CommProtocolConfigBase.CheckResponse(pattern, new byte[] { 0x40, 0x00, 0x99 }));
        }
    }
}
