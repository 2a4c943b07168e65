/*
 * Turns notifications from the configuration service's property-notification characteristic into
 * parameter objects, and writes parameter data back unchanged; the generic base does the queued
 * BLE access and subscription.
 */
using System;
using System.Linq;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Plugin.BLE.Abstractions.Contracts;
using MvvmCross.Platform;

namespace Syrovio.LUXeye.Core.Utils.BleParameterHandling
{
    public class ConfigurationNotificationCharacteristicHandler : GenericCharacteristicHandler<PcsParameter>
    {
        private IPcsParameterHandler ParameterHandler { get; }

        public ConfigurationNotificationCharacteristicHandler(
            IDevice bleDevice,
            Action<PcsParameter> notificationCallback = null)
            : base(
                bleDevice,
                UuidRegistry.Gatt.Service.Configuration,
                UuidRegistry.Gatt.Characteristic.PropertyNotification,
                notificationCallback)
        {
            // This handler is shared by every parameter decoded here.
            ParameterHandler = new PcsParameterHandler(bleDevice);
        }

        public override PcsParameter Getter(byte[] bytes)
        {
            // Bytes 0 and 1 give the topic and the parameter name; input shorter than two bytes
            // throws.
            byte topic = bytes[0];
            byte parameterName = bytes[1];
            string name = typeof(ConfigurationNotificationCharacteristicHandler).Name;
            
            var parameterMetaData = new ParameterMetaData(
                (TopicIds)topic, 
                parameterName, 
                PropertyType.Medium, 
                name, 
                StopCondition.None, 
                8);

            // The payload is everything after byte 7: 12 bytes in give 4 bytes out, and 8 or fewer
            // give an empty array.
            return new PcsParameter<byte[]>(
                parameterMetaData, ParameterHandler, bytes.Skip(8).ToArray());
        }

        public override byte[] Setter(PcsParameter value)
        {
            return value.Data;
        }
    }
}
