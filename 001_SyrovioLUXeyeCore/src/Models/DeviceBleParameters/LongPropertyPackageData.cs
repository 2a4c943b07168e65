/*
 * Long package variant with an 8-byte header followed by a payload of variable length. Setting
 * Data rebuilds the buffer and records the payload length in the PackageSize header byte.
 */
using System.Linq;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
	/// <summary>
	/// Inherited class for definitions of the extended property package (PcsParameter)
	/// </summary>
	public class LongPropertyPackageData : PropertyPackageData
	{
		public LongPropertyPackageData(byte[] data, byte packageSize)
		{
			HeaderSize = 8;
			
			// Keeps the header plus packageSize bytes. A shorter input gives a shorter buffer: 10
			// input bytes with packageSize 16 leave DataSize at 2.
			_buffer = data.Take(HeaderSize + packageSize).ToArray();
		}

		public LongPropertyPackageData()
		{
			HeaderSize = 8;
			_buffer = new byte[HeaderSize];
		}

		public override byte[] Data
		{
			get { return _buffer.Skip(HeaderSize).ToArray(); }
			set
			{
				if (value != null)
				{
					// Unlike the base setter, which pads or cuts the payload to the existing
					// buffer length, this one resizes the buffer to fit the new payload.
					_buffer = _buffer.Take(HeaderSize).Concat(value).ToArray();
					PackageSize = (byte) value.Length;
				}
				else
				{
					_buffer = _buffer.Take(HeaderSize).ToArray();
					PackageSize = 0;
				}
			}
		}

		public override byte DataSize
		{
			get { return (byte)(_buffer.Length - HeaderSize); }
		}
	}
}
