using System.Text;
using Xunit;

namespace LUXeye.Tests
{
    public class UtilsTests
    {
        // The firmware update sends the file's CRC-16 (CCITT, start 0xFFFF) in its info package.
        [Fact]
        public void Crc16OfTheCheckSequence()
        {
            var data = Encoding.ASCII.GetBytes("123456789");

            Assert.Equal(0x29B1, Syrovio.LUXeye.Core.Utils.Utils.calcCRC16(data, data.Length));
        }
    }
}
