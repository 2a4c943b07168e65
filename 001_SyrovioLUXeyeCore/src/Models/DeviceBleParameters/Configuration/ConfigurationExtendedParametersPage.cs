/*
 * Wraps the 16-byte extended configuration page (topic ConfigurationParameterExtended, property id
 * 0). Typed accessors at fixed offsets of the inherited Data buffer mix one-byte flags with
 * two-byte values.
 */
using System;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration
{
	/// <summary>
	/// Class for the configuration parameter with no regard on the value type
	/// </summary>
	public class ConfigurationExtendedParametersPage : PcsParameter<byte[]>
	{
		/// <summary>
		/// Size of this byte array in bytes
		/// </summary>
		public const int PackageSize = 16;
		
		public ConfigurationExtendedParametersPage(IPcsParameterHandler parameterHandler) 
			: base(new ParameterMetaData(TopicIds.ConfigurationParameterExtended, 
				0, 
				PropertyType.Medium, 
				typeof(ConfigurationExtendedParametersPage).Name), parameterHandler, new byte[PackageSize])
		{

		}

		/// <summary>
		/// Two-byte values use BitConverter in host byte order for both get and set. On a
		/// little-endian host, 300 (0x012C) is stored as Data[0]=0x2C and Data[1]=0x01.
		/// </summary>
		public ushort SwitchOffDelayTime
		{
			get { return BitConverter.ToUInt16(Data, 0); }
			set
			{
				var bytes = BitConverter.GetBytes(value);
				Data[0] = bytes[0];
				Data[1] = bytes[1];
			}
		}

		public bool MotionDetection
		{
			get { return Data[2] > 0; }
			set { Data[2] = (byte)(value ? 1 : 0); }
		}

		/// <summary>
		/// Occupies bytes 3 and 4, right after the MotionDetection flag at byte 2.
		/// </summary>
		public ushort RegulationValue
		{
			get { return BitConverter.ToUInt16(Data, 3); }
			set
			{
				var bytes = BitConverter.GetBytes(value);
				Data[3] = bytes[0];
				Data[4] = bytes[1];
			}
		}

		public bool DayLightRegulation
		{
			get { return Data[5] > 0; }
			set { Data[5] = (byte)(value ? 1 : 0); }
		}
    }
}
