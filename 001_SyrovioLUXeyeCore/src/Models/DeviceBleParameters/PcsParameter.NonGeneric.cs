using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
	/// <summary>
	/// Represents a PCS parameter with BLE access capabilities
	/// </summary>
	[SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
	public abstract class PcsParameter
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="parameterMetaData"></param>
		/// <param name="parameterHandler"></param>
		/// <param name="value"></param>
		protected PcsParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler, object value)
		{
			ParameterMetaData = parameterMetaData;
			ParameterHandler = parameterHandler;
			// IsUpdated starts false, so a freshly built parameter never counts as changed, even
			// though the initial value has just been written.
			IsUpdated = false;
			// SetValue is virtual and runs from the constructor, so an override executes before
			// the derived constructor body, with derived fields still at their defaults.
			SetValue(value);
		}

		#region Data access methods

		/// <summary>
		/// Calls the Get-Method (GetBool(), GetInt(), ...) that matches the type of the property
		/// </summary>
		/// <param name="type">Type of the property</param>
		/// <returns></returns>
		protected virtual object GetValue(Type type)
		{
			// Each branch is an exact type match, so a subtype or a nullable of one of these types
			// falls through to the exception.
			if (type == typeof(DaliLevel))
			{
				return GetDaliLevel();
			}
			if (type == typeof(bool))
			{
				return GetBool();
			}
			if (type == typeof(ushort))
			{
				return GetUShort();
			}
			if (type == typeof(int))
			{
				return GetInt();
			}
			// Several enum types share this chain; each must keep its own branch, because a plain
			// int check would not match a boxed enum.
			if (type == typeof(StatesAfterFailure))
			{
				return GetPowerOnState();
			}
			if (type == typeof(Models.Device.LightRegulationState))
			{
				return GetLightRegulationState();
			}
			if (type == typeof(Models.Device.PirTestModeState))
			{
				return GetPirTestModeState();
			}
			if (type == typeof(PushButtonBehaviours))
			{
				return GetPushButtonBehaviours();
			}
			if (type == typeof(string))
			{
				return GetString();
			}
			if (type == typeof(byte))
			{
				return GetByte();
			}
			if (type == typeof(byte[]))
			{
				return Data;
			}

			// Any type without a branch here throws instead of returning a default.
			throw new InvalidCastException(string.Format("Cannot cast parameter to {0}. Not implemented.", type.Name));
		}

		/// <summary>
		/// Calls the set method (SetDaliLevel(), SetBool(), SetInt()) that fits the parameters type. Throws
		/// InvalidCastException if no matching set method can be found.
		/// </summary>
		/// <param name="value"></param>
		protected virtual void SetValue(object value)
		{
			// Pattern checks run in order; a value matching no branch throws. A null value matches
			// none and reaches value.GetType(), which then throws NullReferenceException.
			if (value is DaliLevel)
			{
				SetDaliLevel((DaliLevel)value);
			}
			else if (value is bool)
			{
				SetBool((bool)value);
			}
			else if (value is int)
			{
				SetInt((int)value);
			}
			else if (value is ushort)
			{
				SetUShort((ushort)value);
			}
			else if (value is StatesAfterFailure)
			{
				SetPowerOnState((StatesAfterFailure)value);
			}
			else if (value is Models.Device.LightRegulationState)
			{
				SetLightRegulationState((Models.Device.LightRegulationState)value);
			}
			else if (value is Models.Device.PirTestModeState)
			{
				SetPirTestModeState((Models.Device.PirTestModeState)value);
			}
			else if (value is PushButtonBehaviours)
			{
				SetPushButtonBehaviours((PushButtonBehaviours)value);
			}
			else if (value is string)
			{
				SetString((string)value);
			}
			else if (value is byte)
			{
				SetByte((byte)value);
			}
			else if (value is byte[])
			{
				// The array is stored as given, not copied, so the caller and this parameter share
				// the same buffer.
				Data = (byte[])value;
			}
			else
			{
				throw new InvalidCastException($"Type '{value.GetType().Name}' not supported for {nameof(PcsParameter)}");
			}
		}

		#endregion Data access methods

		/// <summary>
		/// Easy access for the parameters data
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static implicit operator byte[](PcsParameter o)
		{
			// The live Data array is returned, so writes through the result change this parameter.
			return o.Data;
		}

		/// <summary>
		/// Raw data buffer of the parameter
		/// </summary>
		public byte[] Data { get; set; } = new byte[0];

		/// <summary>
		/// Protocol conform meta data like topic, type and state
		/// </summary>
		[JsonIgnore]
		public ParameterMetaData ParameterMetaData { get; }

		/// <summary>
		/// Handler for Topic-RootCharacteristic access
		/// </summary>
		protected IPcsParameterHandler ParameterHandler { get; }

		/// <summary>
		/// Indicates whether the data array has a length of one or greater
		/// </summary>
		private bool HasData => Data != null && Data.Length > 0;

		/// <summary>
		/// Indicates whether the parameter has changed since the last database save and therefore needs to be updated.
		/// </summary>
		[JsonIgnore]
		public bool IsUpdated { get; set; }

		#region Data conversion methods

		/// <summary>
		/// Converts the first byte of the property to a boolean value. '1' equals true, all other values equal false.
		/// </summary>
		/// <returns></returns>
		private bool GetBool()
		{
			// Only a first byte of exactly 1 is true; 2 or 0xFF read as false.
			return HasData && (Data[0] == 1);
		}

		/// <summary>
		/// Converts the value to the corresponding byte array. Sets the other position's value to '0' by the default.
		/// </summary>
		/// <param name="value"></param>
		private void SetBool(bool value)
		{
			// Bool and enum values are written as four bytes, low byte first with three zero
			// bytes, so they can also be read back with GetInt.
			Data = new byte[] { value ? (byte)1 : (byte)0, 0, 0, 0 };
		}

		/// <summary>
		/// Returns the int value out of this instance's data buffer
		/// </summary>
		/// <returns></returns>
		private int GetInt()
		{
			if (!HasData) return 0;
			// BitConverter reads in host byte order and needs at least four bytes; a one-byte
			// buffer, such as one written by SetByte, throws here.
			return BitConverter.ToInt32(Data, 0);
		}

		/// <summary>
		/// Returns the unsigned short value out of this instance's data buffer
		/// </summary>
		/// <returns></returns>
		private ushort GetUShort()
		{
			if (!HasData) return 0;
			// This needs at least two bytes; a one-byte buffer throws.
			return BitConverter.ToUInt16(Data, 0);
		}

		/// <summary>
		/// Sets this instances data buffer to the given integer value
		/// </summary>
		/// <param name="value"></param>
		private void SetInt(int value)
		{
			Data = BitConverter.GetBytes(value);
		}

		/// <summary>
		/// Sets this instances data buffer to the given unsigneds short value
		/// </summary>
		/// <param name="value"></param>
		private void SetUShort(ushort value)
		{
			Data = BitConverter.GetBytes(value);
		}

		/// <summary>
		/// Returns the PowerOnState value out of this instance's data buffer
		/// </summary>
		/// <returns></returns>
		private StatesAfterFailure GetPowerOnState()
		{
			// An empty buffer reads as On rather than as the first enum value.
			if (!HasData) return StatesAfterFailure.On;
			return (StatesAfterFailure)Data[0];
		}

		/// <summary>
		/// Sets this instances data buffer to the given PowerOnState value
		/// </summary>
		/// <param name="value"></param>
		private void SetPowerOnState(StatesAfterFailure value)
		{
			Data = new byte[] { (byte)value, 0, 0, 0 };
		}

		/// <summary>
		/// Returns the string value out of this instance's data buffer
		/// </summary>
		/// <returns></returns>
		private string GetString()
		{
			if (!HasData) return string.Empty;
			return Utils.Utils.BytesToString(Data);
		}

		/// <summary>
		/// Sets this instances data buffer to the given string value
		/// </summary>
		/// <param name="value"></param>
		private void SetString(string value)
		{
			Data = Utils.Utils.StringToBytes(value);
		}

		/// <summary>
		/// Returns the byte value out of this instance's data buffer
		/// </summary>
		/// <returns></returns>
		private byte GetByte()
		{
			if (!HasData) return 0x00;
			return Data[0];
		}

		/// <summary>
		/// Sets this instances data buffer to the given byte value
		/// </summary>
		/// <param name="value"></param>
		private void SetByte(byte value)
		{
			Data = new[] { value };
		}


		/// <summary>
		/// Returns the DaliLevel value out of this instance's data buffer
		/// </summary>
		/// <returns></returns>
		private DaliLevel GetDaliLevel()
		{
			// An empty buffer maps to DALI value 0.
			return DaliLevel.FromDaliValue(HasData ? Data[0] : (byte)0);
		}

		/// <summary>
		/// Returns the LightRegulationState value from the byte value stored in the data field
		/// </summary>
		/// <returns></returns>
		private Models.Device.LightRegulationState GetLightRegulationState()
		{
			if (!HasData) return Models.Device.LightRegulationState.UnknownState;
			// The whole four-byte int is cast, so a nonzero upper byte produces an undefined enum
			// value. For example, the bytes 02 00 00 01 read as 0x01000002 on a little-endian
			// host.
			return (Models.Device.LightRegulationState)GetInt();
		}

		/// <summary>
		/// Returns the PirTestModeState value from the byte value stored in the data field
		/// </summary>
		/// <returns></returns>
		private Models.Device.PirTestModeState GetPirTestModeState()
		{
			if (!HasData) return Models.Device.PirTestModeState.UnknownState;
			return (Models.Device.PirTestModeState)GetInt();
		}

		/// <summary>
		/// Returns the PushButtonBehaviours value from the byte value stored in the data field
		/// </summary>
		/// <returns></returns>
		private PushButtonBehaviours GetPushButtonBehaviours()
		{
			if (!HasData) return PushButtonBehaviours.OnOff;
			return (PushButtonBehaviours)GetInt();
		}

		/// <summary>
		/// Sets the data array to the equilvalent value of the commited LightRegulationState
		/// </summary>
		/// <param name="value"></param>
		private void SetLightRegulationState(Models.Device.LightRegulationState value)
		{
			Data = new byte[] { (byte)value, 0, 0, 0 };
		}

		/// <summary>
		/// Sets the data array to the equilvalent value of the commited PirTestModeState
		/// </summary>
		/// <param name="value"></param>
		private void SetPirTestModeState(Models.Device.PirTestModeState value)
		{
			Data = new byte[] { (byte)value, 0, 0, 0 };
		}

		/// <summary>
		/// Sets the data array to the equilvalent value of the commited PushButtonBehaviours
		/// </summary>
		/// <param name="value"></param>
		private void SetPushButtonBehaviours(PushButtonBehaviours value)
		{
			Data = new byte[] { (byte)value, 0, 0, 0 };
		}

		/// <summary>
		/// Sets the data array to the equilvalent value of the commited DaliLevel
		/// </summary>
		/// <param name="value"></param>
		private void SetDaliLevel(DaliLevel value)
		{
			// DaliLevel is stored in one byte, unlike the other enums, which use four.
			Data = new[] { value.DaliValue };
		}

		#endregion Data conversion methods

		/// <summary>
		/// Calculates the hash code of this object
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Data.GetHashCode is the array's reference hash, so two parameters with equal bytes
			// but different arrays usually hash differently.
			return ParameterMetaData.PropertyId.GetHashCode() * 397 ^ Data.GetHashCode();
		}

		/// <summary>
		/// Reads this parameters value from the device
		/// </summary>
		/// <returns></returns>
		public Task GetAsync()
		{
			return ParameterHandler.GetAsync(this, false);
		}

		/// <summary>
		/// Writes this parameters value to the device
		/// </summary>
		/// <returns></returns>
		public virtual Task<bool> SetAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			// The handler must also implement ICharacteristicHandler of PcsParameter, otherwise
			// this cast throws InvalidCastException.
			return ((ICharacteristicHandler<PcsParameter>)ParameterHandler).SetAsync(this, cancellationToken);
		}

		public override string ToString()
		{
			return ParameterMetaData.ToString();
		}
	}
}
