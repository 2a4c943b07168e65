using System.Linq;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
	/// <summary>
	/// Inherited class for definitions of the short property package (PcsParameter)
	/// </summary>
	public sealed class ShortPropertyPackageData : PropertyPackageData
	{
		public ShortPropertyPackageData(byte[] data) : this()
		{
			// Extra input bytes are dropped, but a short input gives a shorter buffer, and the
			// header accessors can then go out of range.
			_buffer = data.Take(HeaderSize + DataSize).ToArray();
		}

		public ShortPropertyPackageData()
		{
			// The header grows to 8 bytes so the address fits, which leaves 4 data bytes in a
			// 12-byte packet.
			HeaderSize = 8;
			DataSize = 4;
			_buffer = new byte[HeaderSize + DataSize];
		}
	}
}
