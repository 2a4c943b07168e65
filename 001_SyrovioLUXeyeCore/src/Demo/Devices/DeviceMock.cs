/*
 * Builds a simulated LUXeye device whose values all live in one dictionary keyed by a hash of
 * topic and property id. The constructor fixes the id, signal strength and type, seeds the
 * dictionary for the chosen info state, and only then builds the services. The services get the
 * same dictionary, so reads and writes through their characteristics see and change the seeded
 * values. The advertised name is not stored but recomputed from the dictionary on each read, so a
 * changed name, password or factory new state shows up in it at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Demo.Characteristics;
using Syrovio.LUXeye.Core.Demo.Services;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using Syrovio.LUXeye.Core.Utils;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.LUXeye.Core.Demo.Devices
{
    /// <summary>
    /// Simulated LUXeye device: the configuration, identify and light services of a real one, on
    /// one property storage that holds every property the app reads, keyed by topic and property
    /// id and seeded at creation.
    /// </summary>
    public abstract class DeviceMock : IDevice
    {
        /// <summary>
        /// Whether the device was programmed already and which passwords it has.
        /// </summary>
        public enum DeviceInfoStates
        {
            IsFactoryNew,
            IsNotFactoryNewNoAdminPwdNoUserPwd,
            IsNotFactoryNewAdminPwdNoUserPwd,
            IsNotFactoryNewNoAdminPwdUserPwd,
            IsNotFactoryNewAdminPwdUserPwd
        }

        /// <summary>
        /// Passwords of the states that have them.
        /// </summary>
        public const string AdminPassword = "Admin123";
        public const string UserPassword = "User123";

        /// <summary>
        /// Prefix of every advertised name.
        /// </summary>
        private const string DeviceKey = "Leye";
        private readonly IList<ServiceMock> _services;

        /// <summary>
        /// Devices of one demo network share its id; the sorting index tells them apart and puts
        /// the first one nearest, with the strongest signal.
        /// </summary>
        protected DeviceMock(EsmxType type, DeviceInfoStates state, string name, Guid networkId, int sortingIndex)
        {
            Type = type;
            // The first 12 bytes of the network id plus the four BitConverter bytes of
            // sortingIndex make the 16 a Guid needs; devices of one network differ only in the
            // last four.
            Id = new Guid(networkId.ToByteArray().Take(12).Concat(BitConverter.GetBytes(sortingIndex)).ToArray());
            // Index 0 gives -45, index 1 gives -55.
            Rssi = -45 - 10 * sortingIndex;
            State = DeviceState.Disconnected;
            PropertyStorage = new Dictionary<int, byte[]>();
            // Seeding must follow the lines above, because it reads Type and Id, for example for
            // the serial number.
            SeedPropertyStorage(state, name, sortingIndex);

            // Built first, so that its PropertyNotification characteristic can be handed to the
            // light service.
            var configurationService = new ConfigurationServiceMock(PropertyStorage);
            _services = new ServiceMock[]
            {
                configurationService,
                new IdentifyDeviceServiceMock(),
                new LightServiceMock(type, PropertyStorage, configurationService.PropertyNotification)
            };
        }

        #region Properties

        public Guid Id { get; }

        public EsmxType Type { get; }

        /// <summary>
        /// The advertised name, as a device builds it from its current device info: prefix, type
        /// letter, state digit, "_" and the device name, e.g. "LeyeD1_Hall".
        /// </summary>
        public string Name
        {
            get
            {
                var stateMask = DeviceUtils.DeviceInfoStateMask.None;
                // FactoryNewState 1 marks a programmed device; a missing value reads as an empty
                // array, whose FirstOrDefault is 0, so it counts as factory new.
                if (GetStoredValue(TopicIds.DeviceInfo, DeviceInfoPropertyIds.FactoryNewState).FirstOrDefault() == 1)
                {
                    stateMask |= DeviceUtils.DeviceInfoStateMask.IsProgrammed;
                }
                // An empty stored password, as seeded for states without one, sets no flag.
                if (GetStoredString(DeviceInfoPropertyIds.AdminPassword).Length > 0)
                {
                    stateMask |= DeviceUtils.DeviceInfoStateMask.HasAdminPassword;
                }
                if (GetStoredString(DeviceInfoPropertyIds.UserPassword).Length > 0)
                {
                    stateMask |= DeviceUtils.DeviceInfoStateMask.HasUserPassword;
                }

                var typeKey = Type == EsmxType.Dali ? "D" : "S";
                // The flags appear as the decimal value of their byte, and the device name is read
                // from storage up to its first zero byte.
                return DeviceKey + typeKey + (byte)stateMask + "_" + GetStoredString(DeviceInfoPropertyIds.Name);
            }
        }

        /// <summary>
        /// Set by AdapterMock on connect and disconnect.
        /// </summary>
        public DeviceState State { get; internal set; }

        public int Rssi { get; }

        public IDictionary<int, byte[]> PropertyStorage { get; }

        #endregion

        /// <summary>
        /// Reports success; Rssi is fixed at construction and never changes.
        /// </summary>
        public Task<bool> UpdateRssiAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Null when the device has no service with this UUID.
        /// </summary>
        public Task<IService> GetServiceAsync(Guid id)
        {
            IService service = _services.FirstOrDefault(s => s.Id == id);
            return Task.FromResult(service);
        }

        /// <summary>
        /// Values as the app writes them: numbers little-endian, strings as bytes without the
        /// terminating zero, versions as build (2 bytes), minor and major.
        /// </summary>
        private void SeedPropertyStorage(DeviceInfoStates state, string name, int sortingIndex)
        {
            var isDali = Type == EsmxType.Dali;
            // Each state maps to two password flags and a factory new flag; IsFactoryNew has
            // neither password, and IsNotFactoryNewAdminPwdUserPwd has both.
            var hasAdminPassword = state == DeviceInfoStates.IsNotFactoryNewAdminPwdNoUserPwd ||
                                   state == DeviceInfoStates.IsNotFactoryNewAdminPwdUserPwd;
            var hasUserPassword = state == DeviceInfoStates.IsNotFactoryNewNoAdminPwdUserPwd ||
                                  state == DeviceInfoStates.IsNotFactoryNewAdminPwdUserPwd;
            var isFactoryNew = state == DeviceInfoStates.IsFactoryNew;

            // The letter for the type, then the first four Id bytes as an 8-digit hex UInt32, then
            // the index as two digits, so index 1 ends in "01". Those Id bytes come from the
            // network id, so both devices of one network share the hex part.
            var serialNumber = (isDali ? "D" : "S") + BitConverter.ToUInt32(Id.ToByteArray(), 0).ToString("X8") + sortingIndex.ToString("D2");
            SeedString(TopicIds.DeviceInfo, DeviceInfoPropertyIds.SerialNumber, serialNumber);
            SeedString(TopicIds.DeviceInfo, DeviceInfoPropertyIds.GTIN, isDali ? "4000000000028" : "4000000000011");
            // Read as build 0, minor 0, major 1; the firmware below is build 5 (bytes 5, 0), minor
            // 1, major 2.
            Seed(TopicIds.DeviceInfo, DeviceInfoPropertyIds.HwVersion, 0, 0, 0, 1);
            Seed(TopicIds.DeviceInfo, DeviceInfoPropertyIds.FwVersion, 5, 0, 1, 2);
            SeedString(TopicIds.DeviceInfo, DeviceInfoPropertyIds.Name, name);
            // States without a password store a zero-length value, which Name treats as no
            // password.
            SeedString(TopicIds.DeviceInfo, DeviceInfoPropertyIds.UserPassword, hasUserPassword ? UserPassword : string.Empty);
            SeedString(TopicIds.DeviceInfo, DeviceInfoPropertyIds.AdminPassword, hasAdminPassword ? AdminPassword : string.Empty);
            SeedString(TopicIds.DeviceInfo, DeviceInfoPropertyIds.Description, "Demo device");
            Seed(TopicIds.DeviceInfo, DeviceInfoPropertyIds.UserPasswordLockedState, 0);
            // 0 only for IsFactoryNew; Name reads this byte for its programmed flag.
            Seed(TopicIds.DeviceInfo, DeviceInfoPropertyIds.FactoryNewState, (byte)(isFactoryNew ? 0 : 1));

            // The single office profile, under the name of its preset.
            SeedString(TopicIds.ConfigurationInfo, ConfigurationInfoPropertyIds.Name, ProfileType.SingleOffice.ToString());
            SeedString(TopicIds.ConfigurationInfo, ConfigurationInfoPropertyIds.Description, ProfileType.SingleOffice.ToString());

            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.LsAutomaticSwitchOff, 1);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.LsAutomaticSwitchOn, 0);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.MdAutomaticSwitchOn, 1);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.StandByLevelState, 0);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.StandByLevel, 30);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.StateAfterPowerFailure, (byte)StatesAfterFailure.On);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.PushButtonBehaviour,
                (byte)(isDali ? PushButtonBehaviours.OnOffDimming : PushButtonBehaviours.On));
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.MaxLightLevel, 100);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.MinLightLevel, 1);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.SwitchOnMode, (byte)SwitchOnModeState.Level);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.SwitchOnLevel, 100);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.ErrorFilter, 0);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.PotiDisable, 0);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.PresentationMode, 0);
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.Tolerance, 10);
            // The C# type sets the stored length: a ushort gives two bytes, an int literal four,
            // and a plain number one byte. 5 * 60 = 300 is stored as 2C 01.
            Seed(TopicIds.ConfigurationParameter, ConfigurationParameterPropertyIds.StandByTime, BitConverter.GetBytes((ushort)(5 * 60)));

            // 15 * 60 = 900, stored as the two bytes 84 03.
            Seed(TopicIds.ConfigurationParameterExtended, ConfigurationParameterPropertyIdExtendedPropertyIds.SwitchOffDelayTime, BitConverter.GetBytes((ushort)(15 * 60)));
            Seed(TopicIds.ConfigurationParameterExtended, ConfigurationParameterPropertyIdExtendedPropertyIds.MotionDetection, 1);
            Seed(TopicIds.ConfigurationParameterExtended, ConfigurationParameterPropertyIdExtendedPropertyIds.RegulationValue, BitConverter.GetBytes((ushort)80));
            Seed(TopicIds.ConfigurationParameterExtended, ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulation, 1);

            // An int, so four bytes: 350 becomes 5E 01 00 00.
            Seed(TopicIds.LiveData, LiveDataPropertyIds.ActualLightSensorValue, BitConverter.GetBytes(350));
            Seed(TopicIds.LiveData, LiveDataPropertyIds.DeviceErrors, 0);
            Seed(TopicIds.LiveData, LiveDataPropertyIds.PhysMinLevel, 1);
            Seed(TopicIds.LiveData, LiveDataPropertyIds.LightRegulationStatus, BitConverter.GetBytes((int)LightRegulationState.LightOnAndRunning));
            Seed(TopicIds.LiveData, LiveDataPropertyIds.ReferenceValue, BitConverter.GetBytes(80));
            // Hours in operation; the admin app refuses a device without admin password after 120.
            Seed(TopicIds.LiveData, LiveDataPropertyIds.OperationTimerPower, BitConverter.GetBytes(isFactoryNew ? 0 : 24));
            Seed(TopicIds.LiveData, LiveDataPropertyIds.SensorReferenceValue, BitConverter.GetBytes(80));
            // Three zero bytes, unlike the one-byte values around it.
            Seed(TopicIds.LiveData, LiveDataPropertyIds.SensorBackgroundLight, 0, 0, 0);
            Seed(TopicIds.LiveData, LiveDataPropertyIds.CalculatedRegulationValue, BitConverter.GetBytes(80));
            Seed(TopicIds.LiveData, LiveDataPropertyIds.PirTestMode, BitConverter.GetBytes((int)PirTestModeState.NotInTestMode));
        }

        /// <summary>
        /// Overwrites any earlier value under the same key; params lets one call pass single bytes
        /// or a ready array.
        /// </summary>
        private void Seed(TopicIds topicId, Enum propertyId, params byte[] data)
        {
            PropertyStorage[GetHashId(topicId, propertyId)] = data;
        }

        private void SeedString(TopicIds topicId, Enum propertyId, string value)
        {
            Seed(topicId, propertyId, Encoding.UTF8.GetBytes(value));
        }

        private byte[] GetStoredValue(TopicIds topicId, Enum propertyId)
        {
            byte[] data;
            // Returns an empty array rather than null for a missing key, so callers can use
            // FirstOrDefault and TakeWhile on it directly.
            return PropertyStorage.TryGetValue(GetHashId(topicId, propertyId), out data) ? data : new byte[0];
        }

        /// <summary>
        /// A device info string up to its terminating zero.
        /// </summary>
        private string GetStoredString(DeviceInfoPropertyIds propertyId)
        {
            var data = GetStoredValue(TopicIds.DeviceInfo, propertyId);
            // Bytes from the first zero on are dropped, so "Hall" followed by zero padding reads
            // as "Hall"; a value without a zero is read whole.
            return Encoding.UTF8.GetString(data.TakeWhile(b => b != 0).ToArray());
        }

        private static int GetHashId(TopicIds topicId, Enum propertyId)
        {
            // Uses the characteristics' own hash, so the values seeded here are the ones they
            // find; Convert.ToByte throws OverflowException for a property id above 255.
            return ConfigurationCharacteristicMock.GetHashFromIds((byte)topicId, Convert.ToByte(propertyId));
        }
    }
}
