/*
 * Allocates a 20-byte package buffer made of a 3-byte header and 17 data bytes, either left zeroed
 * or filled from a given array.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public class MediumPropertyPackageData : PropertyPackageData
    {
        public MediumPropertyPackageData(byte[] data)
        {
            Init();
            // Init must run first so that _buffer exists; an array longer than 20 bytes makes
            // CopyTo throw, and a shorter one leaves the trailing bytes zero.
            data.CopyTo(_buffer, 0);
        }

        public MediumPropertyPackageData()
        {
            Init();
        }

        public override uint Address { get; set; }
        public override byte PackageSize { get; set; }

        private void Init()
        {
            HeaderSize = 3;
            DataSize = 17;
            _buffer = new byte[HeaderSize + DataSize];
        }
    }
}
