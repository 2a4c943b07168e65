using System;
using System.Collections.Generic;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.ViewModels
{
	/// <summary>
	/// Commissioning report.
	/// </summary>
	public class CommissioningReport
    {
		// reporting data
		/// <summary>
		/// Gets or sets the commissioning list.
		/// </summary>
		/// <value>
		/// The list of commissionings.
		/// </value>
		public List<Commissioning> ListOfCommissionings { get; set; } = new List<Commissioning>();

		/// <summary>
		/// Gets or sets the project to reporting.
		/// </summary>
		public Project Project { get; set; }

		/// <summary>
		/// Gets or sets the list of devices.
		/// </summary>
		/// <value>
		/// The list of device how are not in Commissionings.
		/// </value>
		public List<DeviceInfo> ListOfDevice { get; set; }

		/// <summary>
		/// Gets or sets the name of the report.
		/// </summary>
		public string Name { get; set; } = Resources.AppResources.ReportCommissionings;

		/// <summary>
		/// Gets or sets the report description.
		/// </summary>
		public string Description { get; set; } = " ";

		/// <summary>
		/// Gets or sets the type of the source of the data.
		/// </summary>
		/// <value>
		/// The type of the commissionings report source.
		/// </value>
		public CommissioningsReportSourceType CommissioningsReportSourceType { get; set; } = CommissioningsReportSourceType.FromCommissionings;

		/// <summary>
		/// Gets or sets a value indicating whether user password is included or not.
		/// </summary>
		/// <value>
		///   <c>true</c> if is user password included; otherwise, <c>false</c>.
		/// </value>
		public bool IsUserPasswordIncluded { get; set; } = true;

		/// <summary>
		/// Gets or sets a value indicating whether admin password is included or not.
		/// </summary>
		/// <value>
		///   <c>true</c> if is admin password included; otherwise, <c>false</c>.
		/// </value>
		public bool IsAdminPasswordIncluded { get; set; } = true;

		/// <summary>
		/// Gets a value indicating whether devices information are included or not.
		/// </summary>
		/// <value>
		///   <c>true</c> if is device information included; otherwise, <c>false</c>.
		/// </value>
		public bool IsDeviceInfoIncluded { get; internal set; } = true;

		/// <summary>
		/// Gets or sets a value indicating whether configuration parameters are included or not.
		/// </summary>
		/// <value>
		///   <c>true</c> if is configuration parameters included; otherwise, <c>false</c>.
		/// </value>
		public bool IsConfigurationParametersIncluded { get; internal set; } = true;

		/// <summary>
		/// Gets or sets a value indicating whether device notification status is included or not.
		/// </summary>
		/// <value>
		///   <c>true</c> if is device notification status included; otherwise, <c>false</c>.
		/// </value>
		public bool IsDeviceNotificationStatusIncluded { get; internal set; } = true;

		/// <summary>
		/// Gets or sets the list of device ids.
		/// </summary>
		/// <value>
		/// The list of device ids.
		/// </value>
		public List<Guid> ListOfDeviceIds { get; set; } = new List<Guid>();

		/// <summary>
		/// Gets or sets the list of commissioning ids.
		/// </summary>
		/// <value>
		/// The list of commissioning ids.
		/// </value>
		public List<int> ListOfCommissioningIds { get; set; } = new List<int>();
	}
}
