/*
 * Holds the settings for a password report. The constructor supplies the defaults: devices as the
 * source, user passwords included, admin passwords excluded, and no project.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    using global::Syrovio.LUXeye.Core.Models.App;
    using global::Syrovio.LUXeye.Core.Models.Device;
    using global::Syrovio.LUXeye.Core.Resources;
    using System;
    using System.Collections.Generic;

    public class PasswordReport
    {
        public PasswordReport()
        {
            ListOfDeviceIds = new List<Guid>();

            Project = null;

            Name = AppResources.PasswordReport;
            // Description defaults to a single space rather than an empty string.
            Description = " ";
            ReportSourceType = ReportSourceType.FromDevices;
            IsUserPasswordIncluded = true;
            IsAdminPasswordIncluded = false;
        }

        public string Description { get; set; }

        public string Name { get; set; }

        public ReportSourceType ReportSourceType { get; set; }

        public bool IsUserPasswordIncluded { get; set; }

        public bool IsAdminPasswordIncluded { get; set; }

        public List<Guid> ListOfDeviceIds { get; set; }

        public Project Project { get; set; }

        /// <summary>
        /// The constructor does not set this list, so it stays null until assigned, while
        /// ListOfDeviceIds starts as an empty list.
        /// </summary>
        public List<DeviceInfo> ListOfDevice { get; set; }

    }

}
