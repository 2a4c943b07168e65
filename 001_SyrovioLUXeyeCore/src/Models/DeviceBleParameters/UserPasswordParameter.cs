using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
	/// <summary>
	/// The user password of the device.
	/// </summary>
	public class UserPasswordParameter : GenericPasswordParameter
	{
		public UserPasswordParameter(IPcsParameterHandler parameterHandler)
			: base(DeviceInfoPropertyIds.UserPassword, parameterHandler)
		{
		}
	}
}
