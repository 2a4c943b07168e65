/*
 * Reads the 10-byte firmware updater status package (topic FirmwareUpdater, property id 2, medium
 * package). It holds the remaining byte count and the next expected address as 32-bit values at
 * offsets 0 and 4, then two one-byte flags at offsets 8 and 9.
 */
using System;
using System.Linq;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate
{
	/// <summary>
	/// Package reports the remaining bytes, the next expected address and the validity of the sent file CRC and address
	/// </summary>
	public class StatusPackage : PcsParameter<byte[]>
	{
		public const int PackageSize = 10;
		
		public StatusPackage(IPcsParameterHandler parameterHandler) 
			: base(new ParameterMetaData(TopicIds.FirmwareUpdater, 
				2, 
				PropertyType.Medium, 
				typeof(StatusPackage).Name), parameterHandler, new byte[PackageSize])
		{
		}

		/// <summary>
		/// Setters reverse the bytes on big-endian hosts so the buffer holds little-endian values;
		/// the getters use BitConverter directly.
		/// </summary>
		public uint RemainingBytes
		{
			get { return BitConverter.ToUInt32(Data, 0); }
			set
			{
				var remainingBytes = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					remainingBytes = remainingBytes.Reverse().ToArray();
				}
				Data[0] = remainingBytes[0];
				Data[1] = remainingBytes[1];
				Data[2] = remainingBytes[2];
				Data[3] = remainingBytes[3];
			}
		}

		public uint NextExpectedAddress
		{
			get { return BitConverter.ToUInt32(Data, 4); }
			set
			{
				var addressBytes = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					addressBytes = addressBytes.Reverse().ToArray();
				}
				Data[4] = addressBytes[0];
				Data[5] = addressBytes[1];
				Data[6] = addressBytes[2];
				Data[7] = addressBytes[3];
			}
		}

		/// <summary>
		/// Both flags are read-only and treat any nonzero byte as true. In the zeroed initial
		/// buffer, both read false until other data is stored.
		/// </summary>
		public bool IsSentFileCrcValid
		{
			get { return Data[8] != 0x00; } 
		}

		public bool IsInvalidAddress
		{
			get { return Data[9] != 0x00; }
		}
	}
}
