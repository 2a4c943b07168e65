/*
 * Wraps one Peripheral as a list row: the row's name and type come from the peripheral, and its
 * icon comes from the peripheral-type converter, while the select and click callbacks go to the
 * base class.
 */
using System;
using System.Text;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Converters;

namespace Syrovio.LUXeye.Core.ViewModels
{
	public class PeripheralItemViewModel : ListItemViewModel
	{
        public PeripheralItemViewModel (Peripheral peripheral,
			Action<ListItemViewModel> selectItemAction,
			Action<ListItemViewModel> clickItemAction) : base(selectItemAction, clickItemAction)
		{
			Peripheral = peripheral;
            ItemIconSource = (string)new PeripheralTypeToCommissioningImageValueConverter().Convert(Peripheral.Type, null, null, null);
		}

		public override string Name => Peripheral.Name;

        public Peripheral Peripheral { get; }

		public PeripheralType Type => Peripheral.Type;

        public bool CanIdentify => !Peripheral.IsInput;
	}
}
