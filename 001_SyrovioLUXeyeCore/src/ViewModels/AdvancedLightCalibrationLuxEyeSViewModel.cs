/*
 * Exposes a switch-off and a switch-on light limit for editing, writing both straight into the
 * parameter object the page was given, so edits land there as they happen. Saving stores nothing
 * further; it only leaves the page, through Cancel when the parameter is modal and Close
 * otherwise.
 */
using System.Windows.Input;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Services;

namespace Syrovio.LUXeye.Core.ViewModels
{
    [Permission(new AppType[] { AppType.User })]
    public class  AdvancedLightCalibrationLuxEyeSViewModel : ConnectionBaseViewModel
    {
        #region constructors

        public AdvancedLightCalibrationLuxEyeSViewModel()
        {
            Title = AppResources.AdvancedCalibration;
        }

        #endregion

        #region properties

        // Casts the base parameter; one of another type makes this throw InvalidCastException, and
        // a null one makes the limit properties throw on access.
        public new Parameter ClassParameter { get { return (Parameter)base.ClassParameter; } }

        /// <summary>Gets or sets switch off limit</summary>
        public int SwitchOffLimit
        {
            // No range or ordering check between the two limits is made here; any int is stored as
            // given.
            get { return ClassParameter.SwitchOffLimit; }
            set { this.ClassParameter.SwitchOffLimit = value; }
        }

        /// <summary>Gets or sets switch On limit</summary>
        public int SwitchOnLimit
        {
            get { return ClassParameter.SwitchOnLimit; }
            set { this.ClassParameter.SwitchOnLimit = value; }
        }

        #endregion

        #region commands and tasks

        ICommand _cancelCommand;
        // Built on first access and then reused, so bindings always get the same command.
        public ICommand CancelCommand { get { return _cancelCommand ?? (_cancelCommand = new Command(Cancel)); } }

        ICommand _saveCommand;
        public ICommand SaveCommand { get { return _saveCommand ?? (_saveCommand = new Command(Save)); } }
        private void Save()
        {
            // Both branches only differ in how the page is left, since the limits were already
            // stored on each set.
            if (ClassParameter.IsModal)
                Cancel();
            else
                Close();
        }

        #endregion

        public class Parameter : BaseViewModelParameter
        {
            /// <summary>
            /// isModal goes to the base, and Save reads it back through IsModal.
            /// </summary>
            public Parameter(bool isModal) : base(isModal) { }

            public int SwitchOffLimit { get; set; }
            public int SwitchOnLimit { get; set; }
        }
    }
}
