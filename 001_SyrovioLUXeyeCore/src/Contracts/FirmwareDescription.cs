/*
 * Describes one firmware image. It holds the controller type it targets, its file name and folder,
 * its file size as uint and a 16-bit checksum, and its version with a minimum hardware version. It
 * also carries free description text.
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
    public class FirmwareDescription
    {
        public EsmxType DeviceType { get; set; }
        public string FileName { get; set; }
        public uint FileSize { get; set; }
        public ushort Checksum { get; set; }
        public Version MinHardwareVersion { get; set; }
        public Version Version { get; set; }
        public string FirmwareFolder { get; set; }
        public string Description { get; set; }
    }
}
