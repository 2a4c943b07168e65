/*
 * Holds the device's live error byte (topic LiveData, property id 1, short package). Each
 * ErrorIndex is exposed as a bit flag, with the enum value used as the bit position.
 */
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors
{
	/// <summary>
	/// Live Parameter, contains errors issued by the device.
	/// </summary>
	public class DeviceErrors : PcsParameter<byte>
	{
		/// <summary>
		/// The initial value 0xFF means every error bit reads as set until a real value is stored.
		/// </summary>
		public DeviceErrors(IPcsParameterHandler parameterHandler) 
			: base(new ParameterMetaData(TopicIds.LiveData, 
			1, PropertyType.Short, 
			nameof(DeviceErrors), StopCondition.None), parameterHandler, 0xFF)
		{
		}
		
		public bool DaliUartNoDevice
		{
			get { return HasError(ErrorIndex.DaliUartNoDevice); }
			set { SetError(ErrorIndex.DaliUartNoDevice, value); }
		}

		public bool DaliUartShortcut
		{
			get { return HasError(ErrorIndex.DaliUartShortcut); }
			set { SetError(ErrorIndex.DaliUartShortcut, value); }
		}

		public bool DaliUartNoise
		{
			get { return HasError(ErrorIndex.DaliUartNoise); }
			set { SetError(ErrorIndex.DaliUartNoise, value); }
		}

		public bool DaliUartLampFailure
		{
			get { return HasError(ErrorIndex.DaliUartLampFailure); }
			set { SetError(ErrorIndex.DaliUartLampFailure, value); }
		}

		/// <summary>
		/// Returns false when Data is null; otherwise tests the bit for this error in Value.
		/// </summary>
		private bool HasError(ErrorIndex error)
		{
			return Data != null && Utils.Utils.IsBitSet(Value, (byte)error);
		}
		
		/// <summary>
		/// Does nothing when Data is null. Otherwise it sets or clears one bit and writes the whole
		/// byte back through Value, leaving the other error bits unchanged.
		/// </summary>
		public void SetError(ErrorIndex error, bool state)
		{
			if (Data != null)
			{
				Value = state ? Utils.Utils.SetBit(Value, (byte)error) : Utils.Utils.ResetBit(Value, (byte)error);
			}
		}
	}
}
