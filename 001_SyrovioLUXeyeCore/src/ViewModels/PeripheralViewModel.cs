/*
 * Shows the details of a single peripheral, read-only. Start takes the peripheral from the
 * navigation parameter, and the properties expose its fields for binding.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.ViewModels
{
	public class PeripheralViewModel : ConnectionBaseViewModel
	{
        private readonly IUserDialogs _userDialogs;
        private Parameter _parameters;

		public PeripheralViewModel(IUserDialogs userDialogs)
		{
            _userDialogs = userDialogs;
            Title = AppResources.Peripherals;
        }

        /// <summary>
        /// Each call flips the help text between shown and hidden.
        /// </summary>
        private void ShowHelp()
        {
            IsVisibleHelpDescription = !IsVisibleHelpDescription;
        }

        public bool IsVisibleHelpDescription { get; set; }

        /// <summary>
        /// The getter is protected and the setter public. Every peripheral property below reads
        /// Parameters.Peripheral, so Start must have run with a Parameter that carries a
        /// Peripheral, or those properties throw NullReferenceException.
        /// </summary>
        public Parameter Parameters
        {
            protected get { return _parameters; }
            set { _parameters = value; }
        }

        public override void Start()
        {
            base.Start();
            // If the navigation parameter is not a PeripheralViewModel.Parameter, the as-cast
            // leaves Parameters null.
            Parameters = ClassParameter as Parameter;
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public Peripheral Peripheral { get; set; }
        }

        public uint NodeId => Parameters.Peripheral.NodeId;

        public int GIndex => Parameters.Peripheral.GIndex;

        public int ZIndex => Parameters.Peripheral.ZIndex;

        public bool IsInput => Parameters.Peripheral.IsInput;

        public bool IsSleepy => Parameters.Peripheral.IsSleepy;

        public bool IsWired => Parameters.Peripheral.IsWired;

        public string MacAddress => Parameters.Peripheral.MacAddress.ToString();

        public string Name => Parameters.Peripheral.Name;

        /// <summary>
        /// True unless the name equals string.Empty, so a null name also counts as valid.
        /// </summary>
        public bool IsNameValid => Name != string.Empty;

        /// <summary>
        /// The peripheral is only shown here, nothing on this screen is written back.
        /// </summary>
        public bool IsReadOnly => true;

        /// <summary>
        /// Always false, because IsReadOnly is fixed to true.
        /// </summary>
        public bool IsSaveButtonVisible => !IsReadOnly;

        public string ModelId => Parameters.Peripheral.ModelId.ToString();

        public Models.DeviceBleParameters.Network.PeripheralConnectionType PeripheralConnectionType => Parameters.Peripheral.PeripheralConnectionType;

        /// <summary>
        /// Only peripherals that are not inputs can be identified.
        /// </summary>
        public bool CanIdentify => !Parameters.Peripheral.IsInput;

        private ICommand _identifyPeripheralCommand;

        public ICommand IdentifyPeripheralCommand
        {
            // Created on first read and reused after that.
            get { return _identifyPeripheralCommand ?? (_identifyPeripheralCommand = new Command(async () => await IdentifyPeripheralAsync())); }
        }

        private async Task IdentifyPeripheralAsync()
        {
        }

	}
}
