namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Describes all needed properties of parameters for the connection
    /// </summary>
    public class ParameterMetaData
    {
        /// <summary>
        /// The maximum size for a payload in a persistent file package
        /// </summary>
        public const int FirmwarePackageSize = 8;

        /// <summary>
        /// Max size of the payload in a long message.
        /// </summary>
        public const int LongPropertyMaxPayloadSize = 12;

        /// <summary>
        /// Max size of the payload in a medium messagte.
        /// </summary>
        public const int MediumPropertyMaxPayloadSize = 12;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterMetaData"/> class.
        /// </summary>
        /// <param name="topicId">The topic identifier.</param>
        /// <param name="propertyId">The property identifier.</param>
        /// <param name="propertyType">Type of the property.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="stopCondition">The stop condition.</param>
        /// <param name="packageSize">Maximum size of the payload in a huge blob.</param>
        public ParameterMetaData(TopicIds topicId, byte propertyId, PropertyType propertyType, string parameterName,
             StopCondition stopCondition = StopCondition.None, byte packageSize = FirmwarePackageSize)
        {
            // PackageSize defaults to FirmwarePackageSize (8 bytes) and StopCondition to None. The
            // factory passes 12 only for long string properties.
            ParameterName = parameterName;
            TopicId = topicId;
            PropertyId = propertyId;
            PropertyType = propertyType;
            StopCondition = stopCondition;
            PackageSize = packageSize;
        }

        /// <summary>
        /// Gets the topic identifier.
        /// </summary>
        public TopicIds TopicId { get; set; }

        /// <summary>
        /// Gets the property identifier.
        /// </summary>
        public byte PropertyId { get; set; }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        public PropertyType PropertyType { get; set; }

        /// <summary>
        /// Maximum size of the payload in a message.
        /// </summary>
        public byte PackageSize { get; set; }
        /// <summary>
        /// The factory sets ZeroDetected for string parameters and None for all others.
        /// </summary>
        public StopCondition StopCondition { get; set; }
        /// <summary>
        /// Only the name is fixed after construction. Topic, property, type, package size and stop
        /// condition can all be changed later.
        /// </summary>
        public string ParameterName { get; }

        public override string ToString()
        {
            // Used for logging and display only. It shows the enum names of topic and type, and
            // the property id as a number.
            return $"{ParameterName} --- Topic {TopicId} Property {PropertyId} Type {PropertyType}";
        }
    }
}
