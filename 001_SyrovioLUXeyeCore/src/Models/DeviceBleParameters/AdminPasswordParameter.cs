using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
	/// <summary>
	/// The admin password of the device.
	/// </summary>
	public class AdminPasswordParameter : GenericPasswordParameter
	{
		public AdminPasswordParameter(IPcsParameterHandler parameterHandler)
			: base(DeviceInfoPropertyIds.AdminPassword, parameterHandler)
		{
		}
	}
}
