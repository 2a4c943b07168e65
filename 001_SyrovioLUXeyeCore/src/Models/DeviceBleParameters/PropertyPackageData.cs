using System;
using System.Linq;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
	/// <summary>
	/// Contains pcs-protocol conform data with its header. With this representation every value can be loaded or stored.
	/// This class is in general very raw and needed for accessing the serial peripherial bus bit arrays.
	/// </summary>
	public abstract class PropertyPackageData
	{
		/// <summary>
		/// Header layout: byte 0 is the topic, byte 1 the property id, byte 2 the flags, byte 3 the
		/// package size, and bytes 4 to 7 the address. The data follows HeaderSize.
		/// </summary>
		protected byte[] _buffer;

		/// <summary>
		/// Direct access to the internal buffer. 
		/// </summary>
		public virtual byte[] Buffer => _buffer;

		#region Header
		public virtual TopicIds TopicId
		{
			get { return (TopicIds)_buffer[0]; }
			set { _buffer[0] = (byte)value; }
		}

		public virtual byte PropertyId
		{
			get { return _buffer[1]; }
			set { _buffer[1] = value; }
		}

		/// <summary>
		/// A read only value is handled in the opposite way:
		/// On read: just fill the packae with zeros and check for equality
		/// On write: do nothing
		/// </summary>
		public bool ReadOnly => !ReadAndWrite;

		/// <summary>
		/// Flag bits: bit 0 is read/write or change value, bit 1 valid, bit 2 not implemented, and
		/// bit 3 more packets follow.
		/// </summary>
		private byte Flags
		{
			get { return _buffer[2]; }
			set { _buffer[2] = value; }
		}

		public bool ReadAndWrite => Utils.Utils.IsBitSet(Flags, 0);

		public bool SelectTopicForRead
		{
			// Selecting a topic for reading clears bit 0, the same bit that ChangeValue sets for a
			// write.
			set { ChangeValue = !value; }
		}

		public bool IsLastPacket
		{
			get { return !Utils.Utils.IsBitSet(Flags, 3); }
			// Bit 3 is inverted: set means more packets follow, and clear means this is the last
			// packet.
			set { Flags = value ? Utils.Utils.ResetBit(Flags, 3) : Utils.Utils.SetBit(Flags, 3); }
		}

		public bool ChangeValue
		{
			set { Flags = value ? Utils.Utils.SetBit(Flags, 0) : Utils.Utils.ResetBit(Flags, 0); }
		}

		public virtual byte[] Data
		{
			get { return _buffer.Skip(HeaderSize).ToArray(); }
			set
			{
				if (value != null)
				{
					// The buffer length stays fixed. A longer value is cut off, a shorter one is
					// zero-padded, and null zeroes the whole data area.
					for (var i = HeaderSize; i < _buffer.Length; i++)
					{
						var a = i - HeaderSize;
						_buffer[i] = a < value.Length ? value[a] : (byte)0;
					}
				}
				else
				{
					for (var i = HeaderSize; i < _buffer.Length; i++)
					{
						_buffer[i] = 0;
					}
				}
			}
		}

		/// <summary>
		/// The address occupies bytes 4 to 7. With HeaderSize 4 this overlaps the data area.
		/// </summary>
		public virtual uint Address
		{
			// Host byte order is used, and the buffer must hold at least eight bytes.
			get { return BitConverter.ToUInt32(_buffer, 4); }
			set
			{
				var addressBytes = BitConverter.GetBytes(value);
				_buffer[4] = addressBytes[0];
				_buffer[5] = addressBytes[1];
				_buffer[6] = addressBytes[2];
				_buffer[7] = addressBytes[3];
			}
		}

		public virtual byte PackageSize
		{
			get { return _buffer[3]; }
			set { _buffer[3] = value; }
		}

		public virtual byte DataSize { get; protected set; } = 8;

		public byte HeaderSize { get; protected set; } = 4;

		/// <summary>
		/// Indicates whether the received package has been processed correctly.
		/// </summary>
		public bool IsValid => Utils.Utils.IsBitSet(Flags, 1);

		/// <summary>
		/// Indicates whether the property has been implemented.
		/// </summary>
		public bool IsImplemented => !Utils.Utils.IsBitSet(Flags, 2);

		#endregion Header

		protected PropertyPackageData()
		{

		}

		/// <summary>
		/// Returns the index of the first zero item in the data array. This function can only be used for
		/// data that consists solely of UTF-8 characters.
		/// </summary>
		/// <returns></returns>
		public int GetZeroIndex()
		{
			// Each access to Data builds a new copy, so this loop copies the buffer once per
			// iteration.
			for (var i = 0; i < Data.Length; i++)
			{
				if (Data[i] == 0x00) return i;
			}
			return -1;
		}

		public static implicit operator byte[](PropertyPackageData propertyPackageData)
		{
			// The internal buffer is returned itself, not a copy.
			return propertyPackageData._buffer;
		}
	}
}
