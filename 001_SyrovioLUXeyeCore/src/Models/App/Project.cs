using System;
using System.Collections.Generic;

using SQLite;
using SQLiteNetExtensions.Attributes;

using Syrovio.LUXeye.Core.Models.Device;

namespace Syrovio.LUXeye.Core.Models.App
{
    /// <summary>
    /// A named site that groups known devices. The devices point at their project through
    /// DeviceInfo.ProjectId.
    /// </summary>
    public class Project
    {
        public Project()
        {
            _location = new Location();
        }

        private readonly Location _location;

        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// These three pass-throughs are the stored form of Location, as on DeviceInfo.
        /// </summary>
        public double Latitude
        {
            get
            {
                return _location.Latitude;
            }
            set
            {
                _location.Latitude = value;
            }
        }

        public double Longitude
        {
            get
            {
                return _location.Longitude;
            }
            set
            {
                _location.Longitude = value;
            }
        }

        public string StreetAddress
        {
            get
            {
                return _location.StreetAddress;
            }
            set
            {
                _location.StreetAddress = value;
            }
        }

        /// <summary>
        /// Null while latitude, longitude and street address are unset.
        /// </summary>
        [Ignore]
        public Location Location => Latitude == 0 && Longitude == 0 && string.IsNullOrEmpty(StreetAddress) ? null : _location;

        /// <summary>
        /// Null until loaded with the children; writing the project with its children sets or
        /// clears DeviceInfo.ProjectId to match this list.
        /// </summary>
        [OneToMany]
        public List<DeviceInfo> Devices { get; set; }
    }
}
