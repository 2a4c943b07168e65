/*
 * Builds the 16-byte firmware file description (topic FirmwareUpdater, property id 0, medium
 * package). File size, CRC16, target version, a flag byte and a written-page count sit at fixed
 * offsets in Data. The size and CRC setters reverse BitConverter output on big-endian hosts so
 * those fields are stored little-endian. Two public flags share the private Flags byte at offset
 * 10 as bits 0 and 1.
 */
using System;
using System.Linq;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate
{
	/// <summary>
	/// PcsParameter instance with topic firmware updater, property id 0, medium property type
	/// </summary>
	public class FileInfoPackage : PcsParameter<byte[]>
	{
		/// <summary>
		/// Bytes 12 to 15 have no accessor and stay zero unless Data is replaced.
		/// </summary>
		public const int PackageSize = 16;
		
		public FileInfoPackage(IPcsParameterHandler parameterHandler)
			: base(new ParameterMetaData(TopicIds.FirmwareUpdater,
				0, PropertyType.Medium, 
				typeof(FileInfoPackage).Name), parameterHandler, new byte[PackageSize])
		{

		}

		public uint FileSize
		{
			// The setter stores little-endian on any host: 70000 (0x00011170) becomes 0x70, 0x11,
			// 0x01, 0x00 in bytes 0 to 3.
			get { return BitConverter.ToUInt32(Data, 0); }
			set
			{
				var fileSizeBytes = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					fileSizeBytes = fileSizeBytes.Reverse().ToArray();
				}
				Data[0] = fileSizeBytes[0];
				Data[1] = fileSizeBytes[1];
				Data[2] = fileSizeBytes[2];
				Data[3] = fileSizeBytes[3];
			}
		}

		public ushort FileCRC16
		{
			get { return BitConverter.ToUInt16(Data, 4); }
			set
			{
				var crcBytes = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					crcBytes = crcBytes.Reverse().ToArray();
				}
				Data[4] = crcBytes[0];
				Data[5] = crcBytes[1];
			}
		}

		public Version FirmwareVersion
		{
			// Major and Minor take one byte each, and Build is a 16-bit value in bytes 8 and 9;
			// Revision is not stored. The casts drop high bits, so Major 256 is stored as 0, and a
			// Build byte pair above 32767 reads back negative, which the Version constructor
			// rejects with ArgumentOutOfRangeException.
			get { return new Version(Data[6], Data[7], BitConverter.ToInt16(Data, 8)); }
			set
			{
				Data[6] = (byte)value.Major;
				Data[7] = (byte)value.Minor;
				var build = BitConverter.GetBytes((short)value.Build);
				Data[8] = build[0];
				Data[9] = build[1];
			}
		}

		private byte Flags
		{
			get { return Data[10]; }
			set { Data[10] = value; }
		}

		public byte WrittenPages
		{
			get { return Data[11]; }
			set { Data[11] = value; }
		}

		/// <summary>
		/// Each flag setter reads Flags, changes only its own bit and writes the byte back.
		/// AllowAnyVersion (bit 0) and UseNotificationsFlowControl (bit 1) can therefore be set in
		/// any order without disturbing each other.
		/// </summary>
		public bool AllowAnyVersion
		{
			get { return Utils.Utils.IsBitSet(Flags, 0); }
			set
			{
				if (value)
				{
					Flags = Utils.Utils.SetBit(Flags, 0);
				}
				else
				{
					Flags = Utils.Utils.ResetBit(Flags, 0);
				}
			}
		}

		public bool UseNotificationsFlowControl
		{
			get { return Utils.Utils.IsBitSet(Flags, 1); }
			set
			{
				if (value)
				{
					Flags = Utils.Utils.SetBit(Flags, 1);
				}
				else
				{
					Flags = Utils.Utils.ResetBit(Flags, 1);
				}
			}
		}

		/// <summary>
		/// Returns the Data array itself rather than a copy, so writes to the result change this
		/// package.
		/// </summary>
		public static implicit operator byte[](FileInfoPackage o)
		{
			return o.Data;
		}
	}
}
