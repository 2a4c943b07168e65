/*
 * Result of a filtered count. It holds how many items matched plus a minimum and maximum date, as
 * returned by CountFilteredCommissioningsWithoutDateAsync.
 */
using System;
using Syrovio.LUXeye.Core.Models.App;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Contracts
{
    public class FilterCountResult
    {
        public DateTime MinDate { get; set; }
        public DateTime MaxDate { get; set; }
        public int Count { get; set; }
    }
}
