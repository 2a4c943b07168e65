/*
 * Factory contract that creates the parameter objects used to read and write device properties
 * over BLE. Generic PcsParameter<T> instances are made from any property id enum, with an optional
 * starting value. The other methods each return a dedicated type for error flags, firmware update
 * packages, passwords, versions, configuration pages and network data. Network methods take
 * zIndex, and peripheral methods also take gIndex, to address one entry.
 */
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using System;

namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public interface IParameterFactory
    {
        /// <summary>
        /// propertyId is typed as Enum, so the compiler accepts any enum, not only the property id
        /// enums in this namespace.
        /// </summary>
        PcsParameter<T> CreateParameter<T>(Enum propertyId);
        PcsParameter<T> CreateParameter<T>(Enum propertyId, T value);

        DeviceErrors CreateDeviceErrorsParameter();

        StatusPackage CreateStatusPackageParameter();
        /// <summary>
        /// The callback has the same handler type as
        /// IPcsParameterHandler.LongCharacteristicPackageSent, and it comes with the firmware bytes
        /// to send.
        /// </summary>
        FileDataPackage CreateFileDataPackageParameter(byte[] data, EventHandler<PackageTransmissionEventArgs> longCharacteristicPackageSentCallback);
        FileInfoPackage CreateFileInfoPackageParameter();

        UserPasswordParameter CreateUserPasswordParameter();

        AdminPasswordParameter CreateAdminPasswordParameter();

        /// <summary>
        /// The DeviceInfoPropertyIds argument picks the entry to read; HwVersion and FwVersion are
        /// the 3-byte entries in that enum.
        /// </summary>
        VersionParameter CreateVersionParameter(DeviceInfoPropertyIds propertyId);

        ConfigurationByteParametersPage CreateConfigurationByteParametersPage();

        ConfigurationExtendedParametersPage CreateConfigurationExtendedParametersPage();

        ControllerSynch CreateControllerSynchParameter(byte zIndex);
        ControllerDescription CreateControllerDescriptionParameter(byte zIndex);
        ControllerName CreateControllerNameParameter(byte zIndex);
        NetworkData CreateNetworkDataParameter();
        ControllersList CreateControllersListParameter(byte zIndex);
        /// <summary>
        /// Peripheral parameters are addressed by both zIndex and gIndex, while controller and
        /// group parameters take zIndex alone.
        /// </summary>
        PeripheralName CreatePeripheralNameParameter(byte zIndex, byte gIndex);
        PeripheralInfo CreatePeripheralInfoParameter(byte zIndex, byte gIndex);
        PeripheralData CreatePeripheralDataParameter(byte zIndex, byte gIndex);
        PeripheralModelId CreatePeripheralModelIdParameter(byte zIndex, byte gIndex);
        GroupData CreateGroupDataParameter(byte zIndex);
        RemoveNode CreateRemoveNodeParameter(byte zIndex, byte gIndex);
    }
}
