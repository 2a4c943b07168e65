/*
 * Describes one device record shared by three mappings: DataContract members under a root named
 * ControllerInfo, a sqlite-net table keyed by Id, and a SQLiteNetExtensions link to a Project
 * through ProjectId. Coordinates and street address sit on a separate Location object exposed as
 * flat properties, so Location must exist before any of them is touched; Initialize creates it on
 * construction and before DataContract deserialization.
 */
using System;
using System.Runtime.Serialization;

using SQLite;
using SQLiteNetExtensions.Attributes;

using Newtonsoft.Json;

using Syrovio.LUXeye.Core.Models.App;

namespace Syrovio.LUXeye.Core.Models.Device
{
    [DataContract(Name = "ControllerInfo", Namespace = "http://schemas.vendor.example/2017/03/LUXeye")]
    public class DeviceInfo
    {
        public DeviceInfo()
        {
            Initialize();
        }

        /// <summary>
        /// Chains to the parameterless constructor so Location exists, then copies each value
        /// through its accessor; a null source throws NullReferenceException.
        /// </summary>
        public DeviceInfo(DeviceInfo deviceInfo) : this()
        {
            Id = deviceInfo.Id;
            Type = deviceInfo.Type;
            Gtin = deviceInfo.Gtin;
            Name = deviceInfo.Name;
            Description = deviceInfo.Description;
            SerialNumber = deviceInfo.SerialNumber;
            FwVersion = deviceInfo.FwVersion;
            HwVersion = deviceInfo.HwVersion;
            AdminPassword = deviceInfo.AdminPassword;
            UserPassword = deviceInfo.UserPassword;
            UserPasswordLocked = deviceInfo.UserPasswordLocked;
            AutoConnect = deviceInfo.AutoConnect;
            LastAccess = deviceInfo.LastAccess;
            // Location is a class, so the copy shares the source's instance and coordinate changes
            // on either object show on both; this is also why Latitude, Longitude and
            // StreetAddress need no copy of their own.
            Location = deviceInfo.Location;
            Project = deviceInfo.Project;
            ProjectId = deviceInfo.ProjectId;
        }

        /// <summary>
        /// DataContractSerializer creates objects without running constructors, so without this
        /// hook the flat location setters would hit a null Location.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        void Initialize()
        {
            Location = new Location();
        }

        [DataMember]
        [PrimaryKey]
        public Guid Id { get; set; }

        [DataMember]
        public EsmxType Type { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// EmitDefaultValue = false leaves a member out of DataContract output while it holds its
        /// default, such as a null Description, a false UserPasswordLocked or a Latitude of 0.0.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual string Description { get; set; }

        [DataMember]
        public virtual string Gtin { get; set; }

        [DataMember]
        public virtual string SerialNumber { get; set; }

        [DataMember]
        public virtual string FwVersion { get; set; }

        [DataMember]
        public virtual string HwVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string AdminPassword { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string UserPassword { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual bool UserPasswordLocked { get; set; }

        /// <summary>
        /// Excluded from DataContract output only; lacking [Ignore], it is still a SQLite column.
        /// </summary>
        [IgnoreDataMember]
        public bool AutoConnect { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public DateTime LastAccess { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public double Latitude
        {
            get
            {
                return Location.Latitude;
            }
            set
            {
                Location.Latitude = value;
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public double Longitude
        {
            get
            {
                return Location.Longitude;
            }
            set
            {
                Location.Longitude = value;
            }
        }


        [DataMember(EmitDefaultValue = false)]
        public string StreetAddress
        {
            get
            {
                return Location.StreetAddress;
            }
            set
            {
                Location.StreetAddress = value;
            }
        }

        /// <summary>
        /// Ignored by all three mappings; its contents travel only through the flattened properties
        /// above, which sqlite-net stores as ordinary columns.
        /// </summary>
        [IgnoreDataMember]
        [Ignore]
        [JsonIgnore]
        public Location Location { get; private set; }

        /// <summary>
        /// Nullable, so a device may belong to no project.
        /// </summary>
        [ForeignKey(typeof(Project))]
        [IgnoreDataMember]
        public int? ProjectId { get; set; }

        [ManyToOne]
        [IgnoreDataMember]
        public Project Project { get; set; }
    }
}
