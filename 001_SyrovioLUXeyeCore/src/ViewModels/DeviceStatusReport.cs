/*
 * Holds a device status report's choices: its source type, an optional project, the selected
 * devices and ids, the commissionings, and flags for which sections and passwords to include.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using Models.App;
    using Models.Device;
    using Resources;

    public class DeviceStatusReport
    {
        public DeviceStatusReportSourceType DeviceStatusReportSourceType { get; set; }
        public Project Project { get; set; }
        public List<DeviceInfo> ListOfDevice { get; set; }
        public string Description { get; set; } = " ";
        public string Name { get; set; } = AppResources.ReportDeviceStatus;
        public bool IsUserPasswordIncluded { get; set; } = true;
        public bool IsAdminPasswordIncluded { get; set; } = true;
        /// <summary>
        /// These three flags have internal setters, so only code in the same assembly can change
        /// them. All three default to true.
        /// </summary>
        public bool IsDeviceInfoIncluded { get; internal set; } = true;
        public bool IsConfigurationParametersIncluded { get; internal set; } = true;
        public bool IsDeviceNotificationStatusIncluded { get; internal set; } = true;
        /// <summary>
        /// The lists start empty rather than null.
        /// </summary>
        public List<Guid> ListOfDeviceIds { get; set; } = new List<Guid>();
        public List<int> ListOfCommissioningIds { get; set; } = new List<int>();
        public List<Commissioning> ListOfCommissionings { get; set; } = new List<Commissioning>();
    }
}
