/*
 * Builds the parameter objects used to read and write settings on one BLE device. The constructor
 * wraps the device in a single PcsParameterHandler, and every object created afterwards receives
 * that same handler. The typed Create methods pass through their z and g indexes, data or callback
 * unchanged. The generic CreateParameter path takes a property enum member, picks the topic from
 * the enum's runtime type, and derives the property type, stop condition and package size from T
 * and the member's name. The member's numeric value becomes the one-byte property id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.FirmwareUpdate;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;
using Plugin.BLE.Abstractions.Contracts;


#pragma warning disable 1591
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Creates device parameter
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ParameterFactory : IParameterFactory
    {
        /// <summary>
        /// Created once in the constructor and shared by all parameters this factory returns, so
        /// all of them talk to the same device through one handler.
        /// </summary>
        private readonly IPcsParameterHandler ParameterHandler;

        public ParameterFactory(IDevice bleDevice)
        {
            // Rejecting null here means the handler is never built around a missing device.
            if (bleDevice == null)
            {
                throw new ArgumentNullException(nameof(bleDevice));
            }

            ParameterHandler = new PcsParameterHandler(bleDevice);
        }

        public AdminPasswordParameter CreateAdminPasswordParameter()
        {
            return new AdminPasswordParameter(ParameterHandler);
        }

        public UserPasswordParameter CreateUserPasswordParameter()
        {
            return new UserPasswordParameter(ParameterHandler);
        }
        public DeviceErrors CreateDeviceErrorsParameter()
        {
            return new DeviceErrors(ParameterHandler);
        }
        public StatusPackage CreateStatusPackageParameter()
        {
            return new StatusPackage(ParameterHandler);
        }
        /// <summary>
        /// The data bytes and the per-package callback go straight to the package, which uses them
        /// while sending through the shared handler.
        /// </summary>
        public FileDataPackage CreateFileDataPackageParameter(byte[] data, EventHandler<PackageTransmissionEventArgs> longCharacteristicPackageSentCallback)
        {
            return new FileDataPackage(ParameterHandler, data, longCharacteristicPackageSentCallback);
        }
        public FileInfoPackage CreateFileInfoPackageParameter()
        {
            return new FileInfoPackage(ParameterHandler);
        }
        public VersionParameter CreateVersionParameter(DeviceInfoPropertyIds propertyId)
        {
            // Version parameters are fixed to the DeviceInfo topic, the Short property type, no
            // stop condition and a package size of 8, named after the enum member.
            var parameterMetaData = new ParameterMetaData(TopicIds.DeviceInfo, (byte)propertyId, PropertyType.Short, propertyId.ToString(), StopCondition.None, 8);
            return new VersionParameter(parameterMetaData, ParameterHandler);
        }
        public ConfigurationByteParametersPage CreateConfigurationByteParametersPage()
        {
            return new ConfigurationByteParametersPage(ParameterHandler);
        }

        public ConfigurationExtendedParametersPage CreateConfigurationExtendedParametersPage()
        {
            return new ConfigurationExtendedParametersPage(ParameterHandler);
        }

        /// <summary>
        /// Creates the controller synch parameter.
        /// </summary>
        /// <param name="zIndex">The z index.</param>
        /// <returns>The controller synch parameter.</returns>
        public ControllerSynch CreateControllerSynchParameter(byte zIndex)
        {
            return new ControllerSynch(ParameterHandler, zIndex);
        }

        /// <summary>
        /// Index arguments are forwarded as given, with no range check here.
        /// </summary>
        public ControllerDescription CreateControllerDescriptionParameter(byte zIndex)
        {
            return new ControllerDescription(ParameterHandler, zIndex);
        }

        public ControllerName CreateControllerNameParameter(byte zIndex)
        {
            return new ControllerName(ParameterHandler, zIndex);
        }

        /// <summary>
        /// Creates the network data parameter.
        /// </summary>
        /// <returns>The network data parameter.</returns>
        public NetworkData CreateNetworkDataParameter()
        {
            return new NetworkData(ParameterHandler);
        }

        /// <summary>
        /// Creates the controllers list parameter.
        /// </summary>
        /// <param name="zIndex">The z index.</param>
        /// <returns>The controllers list parameter.</returns>
        public ControllersList CreateControllersListParameter(byte zIndex)
        {
            return new ControllersList(ParameterHandler, zIndex);
        }

        /// <summary>
        /// Creates the peripheral name parameter.
        /// </summary>
        /// <param name="zIndex">The z index.</param>
        /// <param name="gIndex">The g index.</param>
        /// <returns>The peripheral name parameter.</returns>
        public PeripheralName CreatePeripheralNameParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralName(ParameterHandler, zIndex, gIndex);
        }

        /// <summary>
        /// Creates the peripheral info parameter.
        /// </summary>
        /// <param name="zIndex">The z index.</param>
        /// <param name="gIndex">The g index.</param>
        /// <returns>The peripheral info parameter.</returns>
        public PeripheralInfo CreatePeripheralInfoParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralInfo(ParameterHandler, zIndex, gIndex);
        }

        public PeripheralData CreatePeripheralDataParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralData(ParameterHandler, zIndex, gIndex);
        }

        /// <summary>
        /// Creates the peripheral model id parameter.
        /// </summary>
        /// <param name="zIndex">The z index.</param>
        /// <param name="gIndex">The g index.</param>
        /// <returns>The peripheral model id parameter.</returns>
        public PeripheralModelId CreatePeripheralModelIdParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralModelId(ParameterHandler, zIndex, gIndex);
        }

        /// <summary>
        /// Creates the group data parameter.
        /// </summary>
        /// <param name="zIndex">The z index.</param>
        /// <returns>The group data parameter</returns>
        public GroupData CreateGroupDataParameter(byte zIndex)
        {
            return new GroupData(ParameterHandler, zIndex);
        }

        /// <summary>
        /// Creates the remove node parameter.
        /// </summary>
        /// <param name="zIndex">The z index.</param>
        /// <param name="gIndex">The g index.</param>
        public RemoveNode CreateRemoveNodeParameter(byte zIndex, byte gIndex)
        {
            return new RemoveNode(ParameterHandler, zIndex, gIndex);
        }

        /// <summary>
        /// Creates the parameter.
        /// </summary>
        /// <param name="propertyId">The property identifier.</param>
        public PcsParameter<T> CreateParameter<T>(Enum propertyId)
        {

            // For string, default(T) would be null, so string parameters start from string.Empty
            // instead. The as cast succeeds because T is string in this branch.
            if (typeof(T) == typeof(string))
                return CreateStringParameter(propertyId, string.Empty) as PcsParameter<T>;

            // Every other T starts from default(T): 0 for numeric types and null for byte[] or
            // other reference types.
            return CreateParameter<T>(propertyId, value: default(T));
        }

        /// <summary>
        /// Fixes T to string so the generic overload can be called from a branch where the compiler
        /// only knows T.
        /// </summary>
        private PcsParameter<string> CreateStringParameter(Enum propertyId, string value)
        {
            return CreateParameter(propertyId, value);
        }

        /// <summary>
        /// Creates the parameter.
        /// </summary>
        /// <param name="propertyId">The property identifier.</param>
        /// <param name="value">The value.</param>
        public PcsParameter<T> CreateParameter<T>(Enum propertyId, T value)
        {
            // The topic comes only from which enum type propertyId belongs to, not from its value.
            var topicId = GetTopicId(propertyId);
            return CreateParameter(topicId, propertyId, value);
        }

        /// <summary>
        /// Creates the parameter.
        /// </summary>
        /// <param name="topicId">The topic identifier.</param>
        /// <param name="propertyId">The property identifier.</param>
        /// <param name="value">The value.</param>
        private PcsParameter<T> CreateParameter<T>(TopicIds topicId, Enum propertyId, T value)
        {
            // Worked cases: a string member whose name ends with "Description" gives Long,
            // ZeroDetected and 12; any other string gives Medium, ZeroDetected and 8; byte[] gives
            // Medium, None and 8; any other T gives Short, None and 8.
            var isStringProperty = typeof(T) == typeof(string);
            var isByteArray = typeof(T) == typeof(byte[]);
            // The check is on the enum member name, so renaming a member changes how its string is
            // transferred.
            var isLongProperty = isStringProperty && propertyId.ToString().EndsWith("Description");
            var stopCondition = isStringProperty ? StopCondition.ZeroDetected : StopCondition.None;
            var propertyType = isStringProperty
                    ? (isLongProperty ? PropertyType.Long : PropertyType.Medium)
                    : (isByteArray ? PropertyType.Medium : PropertyType.Short);
            var packageSize = isLongProperty ? 12 : 8;

            // Converts the enum's numeric value to a byte. A value above 255 or below 0 makes
            // Convert.ChangeType throw an OverflowException.
            var id = (byte)Convert.ChangeType(propertyId, typeof(byte));
            var parameterMetaData =
                new ParameterMetaData(topicId, id, propertyType, propertyId.ToString(), stopCondition, (byte)packageSize);

            return new PcsParameter<T>(parameterMetaData, ParameterHandler, value);
        }

        /// <summary>
        /// Matches the exact runtime type against ten known enum types. Any other enum throws
        /// InvalidOperationException, so a new property enum needs its own branch here.
        /// </summary>
        private static TopicIds GetTopicId(Enum propertyId)
        {
            TopicIds topicId;
            var propertyType = propertyId.GetType();
            if (propertyType == typeof(DeviceInfoPropertyIds))
            {
                topicId = TopicIds.DeviceInfo;
            }
            else if (propertyType == typeof(DeviceStatePropertyIds))
            {
                // DeviceStatePropertyIds map to the DeviceAction topic.
                topicId = TopicIds.DeviceAction;
            }
            else if (propertyType == typeof(ConfigurationInfoPropertyIds))
            {
                topicId = TopicIds.ConfigurationInfo;
            }
            else if (propertyType == typeof(ConfigurationParameterPropertyIds))
            {
                topicId = TopicIds.ConfigurationParameter;
            }
            else if (propertyType == typeof(ConfigurationParameterPropertyIdExtendedPropertyIds))
            {
                topicId = TopicIds.ConfigurationParameterExtended;
            }
            else if (propertyType == typeof(ConfigurationParameterInternalPropertyIds))
            {
                topicId = TopicIds.ConfigurationParameterInternal;
            }
            else if (propertyType == typeof(LiveDataPropertyIds))
            {
                topicId = TopicIds.LiveData;
            }
            else if (propertyType == typeof(FirmwarePropertyIds))
            {
                topicId = TopicIds.FirmwareUpdater;
            }
            else if (propertyType == typeof(ProductionPropertyIds))
            {
                topicId = TopicIds.Production;
            }
            else if (propertyType == typeof(NetworkPropertyIds))
            {
                topicId = TopicIds.Network;
            }
            else
            {
                throw new InvalidOperationException();
            }
            return topicId;
        }
    }
}
