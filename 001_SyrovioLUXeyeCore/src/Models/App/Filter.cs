using System;
using System.Collections.Generic;
using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.Models.App
{
    /// <summary>
    /// Criteria for commissionings and known devices. A null list, a null device type and the
    /// period All each mean "no restriction".
    /// </summary>
    public class Filter
    {
        public Filter()
        {
            Reset();
        }

        public List<int> ProjectIds { get; set; }

        public List<Guid> DeviceIds { get; set; }

        public EsmxType? DeviceType { get; set; }

        public PeriodType PeriodType { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        /// <summary>
        /// Earliest and latest date of the matching records; the date pickers are limited to them.
        /// </summary>
        public DateTime? MinimumDate { get; set; }

        public DateTime? MaximumDate { get; set; }

        /// <summary>
        /// True when any criterion restricts the result; the date limits alone don't count.
        /// </summary>
        public bool IsSet => ProjectIds != null || DeviceIds != null || DeviceType.HasValue ||
                             PeriodType != PeriodType.All;

        /// <summary>
        /// Back to "everything"; the date limits are cleared too, so they are fetched again.
        /// </summary>
        public void Reset()
        {
            ProjectIds = null;
            DeviceIds = null;
            DeviceType = null;
            PeriodType = PeriodType.All;
            From = null;
            To = null;
            MinimumDate = null;
            MaximumDate = null;
        }
    }
}
