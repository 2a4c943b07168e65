/*
 * Makes a DeviceInfo whose device fields live in parameter objects from a factory instead of plain
 * auto-property storage. The constructor creates one parameter per field, and each overridden
 * property reads and writes through its parameter, so code written against DeviceInfo reads and
 * changes the parameters. This includes the DeviceInfo copy constructor when a proxy is the
 * source. Id, Type, AutoConnect, LastAccess, the location values and the project link are not
 * overridden and keep their base storage.
 */
using System;

using Syrovio.LUXeye.Core.Models.DeviceBleParameters;

namespace Syrovio.LUXeye.Core.Models.Device
{
    public class ControllerInfoProxy : DeviceInfo
    {
        /// <summary>
        /// The base constructor runs first and only creates Location, never touching an overridden
        /// property; this matters because each override dereferences a parameter that stays null
        /// until the assignments below run.
        /// </summary>
        public ControllerInfoProxy(IParameterFactory parameterFactory) : base()
        {
            if(parameterFactory == null)
            {
                throw new ArgumentNullException(nameof(parameterFactory));
            }

            // The properties are get-only, so each parameter is created once here and cannot be
            // replaced later; every override below depends on all nine being set.
            FwVersionParam = parameterFactory.CreateVersionParameter(DeviceInfoPropertyIds.FwVersion);
            HwVersionParam = parameterFactory.CreateVersionParameter(DeviceInfoPropertyIds.HwVersion);
            NameParam = parameterFactory.CreateParameter<string>(DeviceInfoPropertyIds.Name);
            GtinParam = parameterFactory.CreateParameter<string>(DeviceInfoPropertyIds.GTIN);
            SerialNumberParam = parameterFactory.CreateParameter<string>(DeviceInfoPropertyIds.SerialNumber);
            DescriptionParam = parameterFactory.CreateParameter<string>(DeviceInfoPropertyIds.Description);
            UserPasswordLockedParam = parameterFactory.CreateParameter<bool>(DeviceInfoPropertyIds.UserPasswordLockedState);
            UserPasswordParam = parameterFactory.CreateUserPasswordParameter();
            AdminPasswordParam = parameterFactory.CreateAdminPasswordParameter();
        }

        /// <summary>
        /// Keeps the parameter object itself out of the SQLite table mapping and out of Json.NET
        /// output.
        /// </summary>
        [SQLite.IgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public PcsParameter<string> GtinParam { get; }
        
        [SQLite.IgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public PcsParameter<string> SerialNumberParam { get; }

        [SQLite.IgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public VersionParameter FwVersionParam { get; }
        
        [SQLite.IgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public VersionParameter HwVersionParam { get; }
        
        [SQLite.IgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public GenericPasswordParameter AdminPasswordParam { get; }

        [SQLite.IgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public GenericPasswordParameter UserPasswordParam { get; }
        
        [SQLite.IgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public PcsParameter<string> DescriptionParam { get; }

        [SQLite.IgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public PcsParameter<string> NameParam { get; }

        [SQLite.IgnoreAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public PcsParameter<bool> UserPasswordLockedParam { get; }

        /// <summary>
        /// Each override is a direct pass-through to its parameter's Value, so getters and setters
        /// behave exactly as that Value does; nothing is validated or cached here.
        /// </summary>
        public override string Gtin
        {
            get
            {
                return GtinParam.Value;
            }
            set
            {
                GtinParam.Value = value;
            }
        }

        public override string SerialNumber
        {
            get
            {
                return SerialNumberParam.Value;
            }
            set
            {
                SerialNumberParam.Value = value;
            }
        }

        public override string FwVersion
        {
            get
            {
                return FwVersionParam.Version.ToString(3);
            }
            set
            {
                // Version.Parse throws on null or malformed text but accepts a two-part string
                // such as "1.4", which yields build -1; a Version like that makes the getter above
                // throw.
                FwVersionParam.Version = Version.Parse(value);
            }
        }

        public override string HwVersion
        {
            get
            {
                // Same rule as FwVersion: a Version built from "2.0" has no build number, so
                // ToString(3) cannot format it.
                return HwVersionParam.Version.ToString(3);
            }
            set
            {
                HwVersionParam.Version = Version.Parse(value);
            }
        }

        public override string AdminPassword
        {
            get
            {
                return AdminPasswordParam.Value;
            }
            set
            {
                AdminPasswordParam.Value = value;
            }
        }

        public override string UserPassword
        {
            get
            {
                return UserPasswordParam.Value;
            }
            set
            {
                UserPasswordParam.Value = value;
            }
        }

        public override string Name
        {
            get
            {
                return NameParam.Value;
            }
            set
            {
                NameParam.Value = value;
            }
        }

        public override string Description
        {
            get
            {
                return DescriptionParam.Value;
            }
            set
            {
                DescriptionParam.Value = value;
            }
        }

        public override bool UserPasswordLocked
        {
            get
            {
                return UserPasswordLockedParam.Value;
            }
            set
            {
                UserPasswordLockedParam.Value = value;
            }
        }
    }
}
