using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
	/// <summary>
	/// A device password: a zero-terminated string of at most 8 characters in the device info
	/// topic.
	/// </summary>
	public abstract class GenericPasswordParameter : PcsParameter<string>
	{
		public const byte PasswordSize = 8;

		protected GenericPasswordParameter(DeviceInfoPropertyIds propertyId, IPcsParameterHandler parameterHandler)
			: base(new ParameterMetaData(TopicIds.DeviceInfo, (byte)propertyId, PropertyType.Medium,
				propertyId.ToString(), StopCondition.ZeroDetected, PasswordSize), parameterHandler, string.Empty)
		{
		}
	}
}
