using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using SQLite;

namespace Syrovio.LUXeye.Core.Models.Device.Configuration
{
    /// <summary>
    ///     The EsmxConfiguration contains all the data handling parameters of the Esmx device.
    ///     It provides information about how the device reacts to external stimuli like switches, presence and daylight
    ///     sensors.
    ///     Furthermore it contains the required parameters to be set in order to control the Autonomous motion detection of
    ///     the device.
    /// </summary>
    [DataContract(Name = "Configuration", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
    public class Configuration : IEquatable<Configuration>
    {
        /// <summary>
        /// SQLite-net needs a parameterless constructor to build instances from table rows.
        /// </summary>
        public Configuration()
        {
        }

        /// <summary>
        /// Falls back to the SingleOffice profile when no profile is given.
        /// </summary>
        public Configuration(EsmxType type) : this(ProfileType.SingleOffice, type)
        {
        }

        public Configuration(ProfileType profileType, EsmxType type)
        {
            Type = type;
            // Type is assigned before SetProfile runs, so any use of Type there sees the given
            // value.
            this.SetProfile(profileType);
        }

        /// <summary>
        /// Id and Type are copied here because Apply skips them. The result therefore compares
        /// equal to the source.
        /// </summary>
        public Configuration(Configuration configuration)
        {
            Id = configuration.Id;
            Type = configuration.Type;

            Apply(configuration);
        }

        /// <summary>
        ///     Gets or sets the Id.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [JsonIgnore]
        [IgnoreDataMember]
        public int Id { get; set; }

        [DataMember]
        public EsmxType Type { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        [Unique]
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        ///     Gets or sets the description.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual string Description { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [day light regulation].
        /// </summary>
        [DataMember]
        public virtual bool DayLightRegulation { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [LS automatic switch off].
        /// </summary>
        [DataMember]
        public virtual bool LsAutomaticSwitchOff { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [LS automatic switch on].
        /// </summary>
        [DataMember]
        public virtual bool LsAutomaticSwitchOn { get; set; }

        /// <summary>
        ///     Gets or sets the maximum light level.
        /// </summary>
        [DataMember]
        public virtual byte MaxLightLevel { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [MD automatic switch on].
        /// </summary>
        [DataMember]
        public virtual bool MdAutomaticSwitchOn { get; set; }

        /// <summary>
        ///     Gets or sets the minimum light level.
        /// </summary>
        [DataMember]
        public virtual byte MinLightLevel { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [motion detection].
        /// </summary>
        [DataMember]
        public virtual bool MotionDetection { get; set; }

        /// <summary>
        ///     Gets or sets the regulation value.
        /// </summary>
        [DataMember]
        public virtual ushort RegulationValue { get; set; }

        /// <summary>
        ///     Gets or sets the StandByLevel.
        /// </summary>
        [DataMember]
        public virtual byte StandByLevel { get; set; }

        /// <summary>
        ///     Gets or sets the StandByLevelState.
        /// </summary>
        [DataMember]
        public virtual bool StandByLevelState { get; set; }

        /// <summary>
        ///     Gets or sets the StandByTime.
        /// </summary>
        [DataMember]
        public virtual ushort StandByTime { get; set; }


        /// <summary>
        ///     Gets or sets the state after power failure.
        /// </summary>
        [DataMember]
        public virtual StatesAfterFailure StateAfterPowerFailure { get; set; }


        /// <summary>
        ///     Gets or sets the SwitchOnLevel.
        /// </summary>
        [DataMember]
        public virtual byte SwitchOnLevel { get; set; }

        /// <summary>
        ///     Gets or sets the SwitchOnMode.
        /// </summary>
        [DataMember]
        public virtual byte SwitchOnMode { get; set; }

        /// <summary>
        ///     Gets or sets the SwitchOffDelayTime.
        /// </summary>
        [DataMember]
        public virtual ushort SwitchOffDelayTime { get; set; }


        /// <summary>
        ///     Gets or sets the tolerance.
        /// </summary>
        [DataMember]
        public virtual byte Tolerance { get; set; }


        /// <summary>
        ///     Gets or sets the PushButton behaviour.
        /// </summary>
        [DataMember]
        public virtual PushButtonBehaviours PushButtonBehaviour { get; set; }

        /// <summary>
        /// The clone keeps both Id and Name. Name is unique in the SQLite table, so storing the
        /// clone as a separate row needs a different Name.
        /// </summary>
        public virtual Configuration Clone()
        {
            return new Configuration(this);
        }

        /// <summary>
        /// Copies every setting but leaves Id and Type untouched, so the target keeps its own
        /// identity and device type. A null source throws a NullReferenceException.
        /// </summary>
        public void Apply(Configuration source)
        {
            Name = source.Name;
            Description = source.Description;
            DayLightRegulation = source.DayLightRegulation;
            LsAutomaticSwitchOn = source.LsAutomaticSwitchOn;
            LsAutomaticSwitchOff = source.LsAutomaticSwitchOff;
            MdAutomaticSwitchOn = source.MdAutomaticSwitchOn;
            MinLightLevel = source.MinLightLevel;
            MaxLightLevel = source.MaxLightLevel;
            MotionDetection = source.MotionDetection;
            RegulationValue = source.RegulationValue;
            Tolerance = source.Tolerance;
            StandByTime = source.StandByTime;
            StandByLevel = source.StandByLevel;
            StandByLevelState = source.StandByLevelState;
            SwitchOnMode = source.SwitchOnMode;
            SwitchOnLevel = source.SwitchOnLevel;
            SwitchOffDelayTime = source.SwitchOffDelayTime;
            PushButtonBehaviour = source.PushButtonBehaviour;
            StateAfterPowerFailure = source.StateAfterPowerFailure;
        }

        public bool Equals(Configuration other)
        {
            // "is null" tests the reference without going through the overloaded == operator.
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Id takes part in the comparison, so two configurations with identical settings but
            // different Ids are unequal. Id is left out of JSON and DataContract output, so a
            // deserialized copy has Id 0 and differs from the stored row it came from.
            return Id == other.Id && Type == other.Type && string.Equals(Name, other.Name) &&
                   string.Equals(Description, other.Description) &&
                   DayLightRegulation == other.DayLightRegulation &&
                   LsAutomaticSwitchOff == other.LsAutomaticSwitchOff &&
                   LsAutomaticSwitchOn == other.LsAutomaticSwitchOn &&
                   MdAutomaticSwitchOn == other.MdAutomaticSwitchOn && MinLightLevel == other.MinLightLevel &&
                   MaxLightLevel == other.MaxLightLevel && MotionDetection == other.MotionDetection &&
                   RegulationValue == other.RegulationValue &&
                   StandByTime == other.StandByTime &&
                   StandByLevel == other.StandByLevel &&
                   StandByLevelState == other.StandByLevelState &&
                   StateAfterPowerFailure == other.StateAfterPowerFailure &&
                   Tolerance == other.Tolerance && SwitchOnMode == other.SwitchOnMode &&
                   SwitchOnLevel == other.SwitchOnLevel && SwitchOffDelayTime == other.SwitchOffDelayTime &&
                   PushButtonBehaviour == other.PushButtonBehaviour;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Configuration configuration && Equals(configuration);
        }

        /// <summary>
        /// The hash mixes every field that Equals compares, including Id, so equal instances hash
        /// alike. Changing any of these properties changes the hash, so an instance must not be
        /// altered while it is a key in a dictionary or hash set.
        /// </summary>
        public override int GetHashCode()
        {
            // The multiply-and-xor chain overflows int by design; unchecked makes it wrap instead
            // of throwing under a checked build. With Id 1 and a Type that casts to 2, the first
            // step gives (1 * 397) ^ 2 = 399.
            unchecked
            {
                int hashCode = Id;
                hashCode = (hashCode * 397) ^ (int) Type;
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ DayLightRegulation.GetHashCode();
                hashCode = (hashCode * 397) ^ LsAutomaticSwitchOff.GetHashCode();
                hashCode = (hashCode * 397) ^ LsAutomaticSwitchOn.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxLightLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ MdAutomaticSwitchOn.GetHashCode();
                hashCode = (hashCode * 397) ^ MinLightLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ MotionDetection.GetHashCode();
                hashCode = (hashCode * 397) ^ RegulationValue.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByLevelState.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByTime.GetHashCode();
                hashCode = (hashCode * 397) ^ StateAfterPowerFailure.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnMode.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOffDelayTime.GetHashCode();
                hashCode = (hashCode * 397) ^ Tolerance.GetHashCode();
                hashCode = (hashCode * 397) ^ (int) PushButtonBehaviour;
                return hashCode;
            }
        }

        public static bool operator ==(Configuration left, Configuration right)
        {
            // The static object.Equals returns true for two nulls and false for one null, then
            // calls the virtual Equals. Writing left == right here would call this operator again.
            return Equals(left, right);
        }

        public static bool operator !=(Configuration left, Configuration right)
        {
            return !Equals(left, right);
        }
    }
}
