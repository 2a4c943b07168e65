using System;

using SQLite;

using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Utils;
using Configuration = Syrovio.LUXeye.Core.Models.Device.Configuration.Configuration;

namespace Syrovio.LUXeye.Core.Models.App
{
    /// <summary>
    /// An archived commissioning: what a device was and how it was configured at LastModified,
    /// together with the notifications it showed then.
    /// </summary>
    public class Commissioning
    {
        public Commissioning()
        {
        }

        /// <summary>
        /// Keeps copies of both objects, so later changes to the device or configuration don't reach
        /// the record.
        /// </summary>
        public Commissioning(DeviceInfo deviceInfo, Configuration configuration)
        {
            DeviceInfo = new DeviceInfo(deviceInfo);
            Configuration = new Configuration(configuration);
            DeviceId = deviceInfo.Id;
            DeviceName = deviceInfo.Name;
            Type = deviceInfo.Type;
            FwVersion = deviceInfo.FwVersion;
        }

        /// <summary>
        /// The column is not called Id: the project filter joins the DeviceInfo table with
        /// SELECT *, and its Id column would otherwise overwrite this key in the result.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [Column("CommissioningId")]
        public int Id { get; set; }

        public Guid DeviceId { get; set; }

        public string DeviceName { get; set; }

        public EsmxType Type { get; set; }

        public DateTime LastModified { get; set; }

        public string FwVersion { get; set; }

        /// <summary>
        /// The error flags of the device, one bit per ErrorIndex.
        /// </summary>
        public byte DeviceErrors { get; set; }

        public bool PresentationMode { get; set; }

        public bool IsInPirTestMode { get; set; }

        [Ignore]
        public DeviceInfo DeviceInfo { get; set; }

        [Ignore]
        public Configuration Configuration { get; set; }

        /// <summary>
        /// These two pass-throughs are the stored form of DeviceInfo and Configuration, in the
        /// same data contract form the export files use.
        /// </summary>
        public string DeviceInfoData
        {
            get
            {
                return DeviceInfo == null ? null : DataContractSerializerHelper.SerializeToString(DeviceInfo);
            }
            set
            {
                DeviceInfo = value == null ? null : DataContractSerializerHelper.DeserializeFromString<DeviceInfo>(value);
            }
        }

        public string ConfigurationData
        {
            get
            {
                return Configuration == null ? null : DataContractSerializerHelper.SerializeToString(Configuration);
            }
            set
            {
                Configuration = value == null ? null : DataContractSerializerHelper.DeserializeFromString<Configuration>(value);
            }
        }
    }
}
