/*
 * Lists the peripherals of one ZigBee controller, which arrives as the navigation parameter, using
 * the list behavior of ListBaseViewModel. Loading wraps each peripheral in a
 * PeripheralItemViewModel wired to this view model's select and click handlers. A click opens
 * PeripheralViewModel for that peripheral. Deleting a row sends a remove-node request to the
 * device before the base class drops the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Converters;

namespace Syrovio.LUXeye.Core.ViewModels
{
	public class PeripheralsViewModel : ListBaseViewModel<PeripheralItemViewModel>
	{
        private readonly IParameterFactory _parameterFactory;

		public PeripheralsViewModel(IUserDialogs userDialogs, 
            IParameterFactory parameterFactory) : base(userDialogs)
		{
            _parameterFactory = parameterFactory;
		}

        protected override Func<PeripheralItemViewModel, string> ItemSortNameSelector => p => p.Name;

        protected override Func<PeripheralItemViewModel, DateTime> ItemSortDateSelector => ItemSortDateSelectorFunc;

        /// <summary>
        /// Every item gets the current clock time, so the date key does not depend on the
        /// peripheral.
        /// </summary>
        private DateTime ItemSortDateSelectorFunc(PeripheralItemViewModel peripheralViewModel)
        {
            return DateTime.Now;
        }

        protected override string NoItemsAvailableTxt => AppResources.NoPeriferalsAvailable;

        protected override string NoItemsAvailableForThisFilterTxt => string.Empty;

        protected override void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            var item = selItemViewModel as PeripheralItemViewModel;
            
            // Opens the detail screen non-modally; if the clicked item is not a peripheral row,
            // Peripheral stays null.
            var parameter = new PeripheralViewModel.Parameter(false)
            {
            };
			if (item != null)
			{
				parameter.Peripheral = item.Peripheral;
			}
            
            ShowViewModel<PeripheralViewModel>(parameter);
        }

        protected override Task<List<PeripheralItemViewModel>> LoadAllFromDataStoreAsync()
        {
            // Runs on a thread-pool task; without a Parameter the list is empty, so the screen
            // shows the no-peripherals text.
            return Task.Run
                (() =>
                {
                    var parameter = ClassParameter as Parameter;
                    if (parameter != null)
                    {
                        return parameter
                            .ZigBeeController
                            .Peripherals
                            .Select(peripheral => new PeripheralItemViewModel(peripheral, SelectItemAction, ClickItemAction))
                            .ToList();
                    }
                    return new List<PeripheralItemViewModel>();
                });
        }

        protected override async Task RemoveItemFromDataStoreAsync(PeripheralItemViewModel item)
        {
            var parameter = ClassParameter as Parameter;
            if (parameter != null)
            {
                // The node is addressed by the controller's ZIndex and the peripheral's GIndex.
                var removeNodeCommand = _parameterFactory.CreateRemoveNodeParameter(parameter.ZigBeeController.ZIndex, item.Peripheral.GIndex);

                // No exception leaves this method, so the base DeleteItemAsync removes the row
                // even when the request throws or returns a non-zero Result; the same holds when
                // there is no Parameter.
                try
                {
                    // IsBusy stays set while the request runs and is cleared in finally, including
                    // on failure.
                    IsBusy = true;
                    await removeNodeCommand.GetAsync(false);
                }
                catch (Exception)
                {
                    _userDialogs.ShowError(AppResources.WasNotAbleToRemovePeripheral, 3000);
                    return;
                }
                finally
                {
                    IsBusy = false;
                }

                // A non-zero Result counts as failure and is shown for 3000 ms.
                if (removeNodeCommand.Result != 0)
                {
                    _userDialogs.ShowError(AppResources.WasNotAbleToRemovePeripheral, 3000);
                }
            }
        }

		/// <summary>
		/// Carries the controller whose peripherals are listed; both loading and removal cast
		/// ClassParameter to this type.
		/// </summary>
		public new class Parameter : BaseViewModelParameter
		{
			public Parameter(bool isModal) : base(isModal)
			{
			}

			public ZigBeeController ZigBeeController { get; set; }
		}

	}
}
