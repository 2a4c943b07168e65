/*
 * Lets the user pick the switch or DALI device type and returns the choice through the Parameter
 * passed in by the caller. Each command writes the type into the shared Parameter, closes the view
 * and then calls OnClose, so the caller reads EsmxType from its own Parameter object. Start must
 * have bound the parameter before either command runs.
 */
using System;
using System.Windows.Input;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels.ConfigurationWizard
{
    [Permission(Contracts.AppType.User)]
    public class SelectEsmxTypeViewModel : ConnectionBaseViewModel
    {
        private Parameter _parameter;
        private ICommand _selectEsmdDemoDeviceCommand;
        private ICommand _selectEsmsDemoDeviceCommand;

        public SelectEsmxTypeViewModel()
        {
            Title = AppResources.SelectESMXType;
        }

        /// <summary>
        /// Both commands are created once and cached; they differ only in the EsmxType passed to
        /// SetDeviceType.
        /// </summary>
        public ICommand SelectLeSDeviceCommand => _selectEsmsDemoDeviceCommand ??
                                                  (_selectEsmsDemoDeviceCommand = new Command(() => SetDeviceType(EsmxType.Switch)));

        public ICommand SelectLeDDeviceCommand => _selectEsmdDemoDeviceCommand ??
                                                  (_selectEsmdDemoDeviceCommand = new Command(() => SetDeviceType(EsmxType.Dali)));

        /// <summary>
        /// Order matters here: EsmxType is set before OnClose runs, so the callback sees the new
        /// selection.
        /// </summary>
        private void SetDeviceType(EsmxType esmxType)
        {
            try
            {
                _parameter.EsmxType = esmxType;
                Cancel();
                _parameter.OnClose();
            }
            catch (Exception)
            {
            }
        }

        public override void Start()
        {
            base.Start();
            _parameter = ClassParameter as Parameter;
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public EsmxType EsmxType { get; set; }

            public Action OnClose { get; set; }
        }
    }
}
