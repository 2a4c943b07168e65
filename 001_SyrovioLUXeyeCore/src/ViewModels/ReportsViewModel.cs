/*
 * Builds the report menu and opens the chosen report. The constructor fills ReportItems with three
 * entries, each with a localized name, a description, an icon file and a click handler. Each
 * handler creates a new parameter for its report view model and navigates to that view model with
 * ShowViewModel.
 */
#region

using System.Collections.Generic;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;

#endregion

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    ///     Reports.
    /// </summary>
    public class ReportsViewModel : ConnectionBaseViewModel
    {
        #region Fields
        /// <summary>
        /// Parameter last passed to the passwords report view model. Each click replaces it, and
        /// nothing else in this class reads it.
        /// </summary>
        private PasswordsReportViewModel.Parameter _passwordsReport;
        private CommissioningsReportViewModel.Parameter _commissioningsReport;
        private DeviceStatusReportViewModel.Parameter _devicestatusReport;
        #endregion

        public ReportsViewModel()
        {
            Title = AppResources.Reports;

            // The order of this list is the order in which the reports appear. Every entry passes
            // null as its first constructor argument; only the click handler differs.
            ReportItems = new List<ListItemViewModel>
            {
                new ListItemViewModel(null, ClickReportPasswordsAction)
                {
                    Name = AppResources.ReportPasswords,
                    Description = AppResources.ReportPasswordsDescription,
                    ItemIconSource = "reportpasswords.png"
                },
                new ListItemViewModel(null, ClickReportCommissioningsAction)
                {
                    Name = AppResources.ReportCommissionings,
                    Description = AppResources.ReportCommissioningsDescription,
                    ItemIconSource = "reportcommissionings.png"    
                },
                new ListItemViewModel(null, ClickReportDeviceStatusAction)
                {
                    Name = AppResources.ReportDeviceStatus,
                    Description = AppResources.ReportDeviceStatusDescription,
                    ItemIconSource = "reportdevicestatus.png"
                }
            };
        }

        /// <summary>
        /// Each click creates a new parameter with false, so no state from an earlier visit reaches
        /// the report view.
        /// </summary>
        private void ClickReportPasswordsAction(ListItemViewModel obj)
        {
            _passwordsReport = new PasswordsReportViewModel.Parameter(false);
            this.ShowViewModel<PasswordsReportViewModel>(_passwordsReport);
        }


        /// <summary>
        /// Works like the passwords handler, but for the commissionings report.
        /// </summary>
        private void ClickReportCommissioningsAction(ListItemViewModel listItemViewModel)
        {
            _commissioningsReport = new CommissioningsReportViewModel.Parameter(false);
            this.ShowViewModel<CommissioningsReportViewModel>(_commissioningsReport);
        }

        /// <summary>
        /// Works like the passwords handler, but for the device status report.
        /// </summary>
        private void ClickReportDeviceStatusAction(ListItemViewModel listItemViewModel)
        {
            _devicestatusReport = new DeviceStatusReportViewModel.Parameter(false);
            this.ShowViewModel<DeviceStatusReportViewModel>(_devicestatusReport);
        }
        /// <summary>
        /// _list: list of reports which can be done
        /// </summary>        
        public List<ListItemViewModel> ReportItems { get; private set; }
    }
}
