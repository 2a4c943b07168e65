/*
 * Exposes a 16-byte configuration page (topic ConfigurationParameter, property id 0, medium
 * package) as typed properties. Each property reads or writes one fixed byte offset of the
 * inherited Data buffer. Setters only change the local buffer; values reach the device through the
 * base class SetAsync, which hands this parameter to the handler.
 */
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration
{
	/// <summary>
	/// Class for the configuration parameter with no regard on the value type
	/// </summary>
	public class ConfigurationByteParametersPage : PcsParameter<byte[]>
	{
		/// <summary>
		/// Size of this byte array in bytes
		/// </summary>
		public const int PackageSize = 16;
		
		/// <summary>
		/// Starts from an all-zero buffer, so every flag reads false and every level reads 0 until
		/// data is loaded or set.
		/// </summary>
		public ConfigurationByteParametersPage(IPcsParameterHandler parameterHandler) 
			: base(new ParameterMetaData(TopicIds.ConfigurationParameter, 
				0, 
				PropertyType.Medium, 
				typeof(ConfigurationByteParametersPage).Name), parameterHandler, new byte[PackageSize])
		{

		}

		/// <summary>
		/// Flag bytes read any nonzero value as true and are written as exactly 1 or 0.
		/// </summary>
		public bool LsAutomaticSwitchOff
		{
			get { return Data[0] > 0; }
			set { Data[0] = (byte)(value ? 1 : 0); }
		}

		public bool LsAutomaticSwitchOn
		{
			get { return Data[1] > 0; }
			set { Data[1] = (byte)(value ? 1 : 0); }
		}

		public bool MdAutomaticSwitchOn
		{
			get { return Data[2] > 0; }
			set { Data[2] = (byte)(value ? 1 : 0); }
		}

		public bool StandByLevelState
		{
			get { return Data[3] > 0; }
			set { Data[3] = (byte)(value ? 1 : 0); }
		}

		public byte StandByLevel
		{
			get { return Data[4]; }
			set { Data[4] = value; }
		}

		/// <summary>
		/// The byte is cast to the enum without any check, so a byte that matches no member comes
		/// back as that raw number cast to the enum.
		/// </summary>
		public StatesAfterFailure StateAfterPowerFailure
		{
			get { return (StatesAfterFailure) Data[5]; }
			set { Data[5] = (byte) value; }
		}

		public PushButtonBehaviours PushButtonBehaviour
		{
			get { return (PushButtonBehaviours)Data[6]; }
			set { Data[6] = (byte)value; }
		}

		public byte MaxLightLevel
		{
			get { return Data[7]; }
			set { Data[7] = value; }
		}

		public byte MinLightLevel
		{
			get { return Data[8]; }
			set { Data[8] = value; }
		}

		public byte SwitchOnMode
		{
			get { return Data[9]; }
			set { Data[9] = value; }
		}

		public byte SwitchOnLevel
		{
			get { return Data[10]; }
			set { Data[10] = value; }
		}

		/// <summary>
		/// Offset 14 follows ErrorFilter (11) and PotiDisable (12). Bytes 13 and 15 have no
		/// accessor and keep whatever the buffer holds.
		/// </summary>
		public byte Tolerance
		{
			get { return Data[14]; }
			set { Data[14] = value; }
		}

		public byte ErrorFilter
		{
			get { return Data[11]; }
			set { Data[11] = value; }
		}

		public bool PotiDisable
		{
			get { return Data[12] > 0; }
			set { Data[12] = (byte)(value ? 1 : 0); }
		}
	}
}
