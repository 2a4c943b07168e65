using System;
using System.Collections.Generic;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Demo.Characteristics
{
    /// <summary>
    /// The lamp of the simulated device: its level in percent, 0 meaning off, as one byte that is
    /// notified on every change. A dimmer keeps a switched-on level within the configured minimum
    /// and maximum light level; the relay of a switch device knows only off and full light.
    /// </summary>
    public class LightLevelCharacteristicMock : CharacteristicMock
    {
        private const byte FullLevel = 100;
        private readonly IDictionary<int, byte[]> _propertyStorage;
        private readonly PropertyNotificationCharacteristicMock _propertyNotification;
        private readonly bool _isRelay;
        private byte _lastOnLevel;

        public LightLevelCharacteristicMock(EsmxType controllerType, IDictionary<int, byte[]> propertyStorage,
            PropertyNotificationCharacteristicMock propertyNotification) :
            base(UuidRegistry.Gatt.Characteristic.LightLevel, "LightLevelCharacteristic", true, true, true)
        {
            _propertyStorage = propertyStorage;
            _propertyNotification = propertyNotification;
            _isRelay = controllerType == EsmxType.Switch;
            _lastOnLevel = FullLevel;

            // The device starts with its light switched on.
            SwitchOn();
        }

        public bool IsOn => Value[0] > 0;

        /// <summary>
        /// A level set by the app replaces daylight regulation, so the regulation is reported as
        /// disabled by the user.
        /// </summary>
        public override void Write(byte[] data)
        {
            SetLevel(data[0]);
            SetLightRegulationStatus(LightRegulationState.DisabledByUser);
        }

        /// <summary>
        /// Switches on at the configured switch-on level, or at the last level when the switch-on
        /// mode is LastState.
        /// </summary>
        public void SwitchOn()
        {
            var switchOnMode = (SwitchOnModeState)GetConfigurationValue(ConfigurationParameterPropertyIds.SwitchOnMode);
            SetLevel(switchOnMode == SwitchOnModeState.Level
                ? GetConfigurationValue(ConfigurationParameterPropertyIds.SwitchOnLevel)
                : _lastOnLevel);
        }

        public void SwitchOff()
        {
            SetLevel(0);
        }

        /// <summary>
        /// Stores the live regulation status and notifies it.
        /// </summary>
        public void SetLightRegulationStatus(LightRegulationState state)
        {
            var topicId = (byte)TopicIds.LiveData;
            var propertyId = (byte)LiveDataPropertyIds.LightRegulationStatus;
            _propertyStorage[ConfigurationCharacteristicMock.GetHashFromIds(topicId, propertyId)] = BitConverter.GetBytes((int)state);
            _propertyNotification.Notify(topicId, propertyId);
        }

        private void SetLevel(byte level)
        {
            if (level > 0)
            {
                level = _isRelay
                    ? FullLevel
                    : Math.Min(Math.Max(level, GetConfigurationValue(ConfigurationParameterPropertyIds.MinLightLevel)),
                        GetConfigurationValue(ConfigurationParameterPropertyIds.MaxLightLevel));
                _lastOnLevel = level;
            }

            Value = new[] { level };
            NotifyValueUpdated();
        }

        private byte GetConfigurationValue(ConfigurationParameterPropertyIds propertyId)
        {
            byte[] data;
            var hashId = ConfigurationCharacteristicMock.GetHashFromIds((byte)TopicIds.ConfigurationParameter, (byte)propertyId);
            return _propertyStorage.TryGetValue(hashId, out data) && data.Length > 0 ? data[0] : (byte)0;
        }
    }
}
