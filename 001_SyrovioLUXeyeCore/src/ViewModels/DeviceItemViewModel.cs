/*
 * Wraps a DeviceInfo as a list row. The constructor copies its name and description, maps its Type
 * to an icon path through EsmxTypeToImageValueConverter, and hands the select and click callbacks
 * to the base item.
 */
using System;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.ViewModels
{
	public class DeviceItemViewModel : ListItemViewModel
	{
		public DeviceItemViewModel(DeviceInfo deviceInfo, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction, bool isSelectingAllowed = true) : base(selectItemAction, clickItemAction)
		{
			DeviceInfo = deviceInfo;
			Name = DeviceInfo.Name;
			ItemIconSource = (string)new EsmxTypeToImageValueConverter().Convert(DeviceInfo.Type, null, null, null);
			Description = DeviceInfo.Description;
			IsSelectingAllowed = isSelectingAllowed;
		}

		/// <summary>
		/// Read through on each access, so it follows later changes to LastAccess.
		/// </summary>
		public DateTime Date => DeviceInfo.LastAccess;

		public DeviceInfo DeviceInfo { get; private set; }

	}
}
