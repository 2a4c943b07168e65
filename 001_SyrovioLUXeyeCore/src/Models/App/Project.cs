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
            Location = new Location();
        }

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
                return Location.Latitude;
            }
            set
            {
                Location.Latitude = value;
            }
        }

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

        [Ignore]
        public Location Location { get; private set; }

        /// <summary>
        /// Null until loaded with the children; writing the project with its children sets or
        /// clears DeviceInfo.ProjectId to match this list.
        /// </summary>
        [OneToMany]
        public List<DeviceInfo> Devices { get; set; }
    }
}
