/*
 * Holds the full set of device configuration parameters, each created by the factory from its
 * property id and, for most of them, a default value. Each parameter property is tagged with Esmd
 * and/or Esms, and GetPcsParameterList uses reflection to pick the ones that apply to the device
 * type. Clone and Equals both walk the name-keyed dictionary that GetPcsParameterList returns. A
 * new parameter therefore only takes part in copying and comparing if it is a public property of a
 * PcsParameter type. GetHashCode instead lists its properties by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;

namespace Syrovio.LUXeye.Core.Models.Device.Configuration
{
    /// <summary>
    /// Marker read by GetPcsParameterList: a property that carries it is included when the device
    /// type is Switch.
    /// </summary>
    public class EsmsAttribute : Attribute
    {
    }
    /// <summary>
    /// Marker read by GetPcsParameterList: a property that carries it is included when the device
    /// type is Dali.
    /// </summary>
    public class EsmdAttribute : Attribute
    {
    }
    public class ConfigParameters
    {
        /// <summary>
        /// Every parameter property is assigned here. GetPcsParameterList reads them by reflection
        /// and would otherwise hand back null entries.
        /// </summary>
        public ConfigParameters(IParameterFactory parameterFactory, EsmxType type)
        {
            Type = type;
            ParameterFactory = parameterFactory;
            DayLightRegulation = ParameterFactory.CreateParameter(ConfigurationParameterPropertyIdExtendedPropertyIds
                .DayLightRegulation, true);
            RegulationValue = ParameterFactory.CreateParameter(ConfigurationParameterPropertyIdExtendedPropertyIds.RegulationValue,(ushort)0);
            LsAutomaticSwitchOff =
                ParameterFactory.CreateParameter(ConfigurationParameterPropertyIds.LsAutomaticSwitchOff, true);
            LsAutomaticSwitchOn = ParameterFactory.CreateParameter(ConfigurationParameterPropertyIds.LsAutomaticSwitchOn, false);
            MotionDetection = ParameterFactory.CreateParameter(ConfigurationParameterPropertyIdExtendedPropertyIds
                .MotionDetection, true);
            SwitchOffDelayTime = ParameterFactory.CreateParameter(ConfigurationParameterPropertyIdExtendedPropertyIds
                .SwitchOffDelayTime, (ushort)0);
            MdAutomaticSwitchOn =
                ParameterFactory.CreateParameter(ConfigurationParameterPropertyIds.MdAutomaticSwitchOn, true);
            StandByLevelState = ParameterFactory.CreateParameter(ConfigurationParameterPropertyIds.StandByLevelState, true);
            StandByLevel = ParameterFactory.CreateParameter(ConfigurationParameterPropertyIds.StandByLevel, (byte)30);
            StandByTime = ParameterFactory.CreateParameter(ConfigurationParameterPropertyIds.StandByTime, (ushort)300);
            StateAfterPowerFailure =
                ParameterFactory.CreateParameter(
                    ConfigurationParameterPropertyIds.StateAfterPowerFailure, StatesAfterFailure.On);
            PushButtonBehaviour =
                ParameterFactory.CreateParameter(
                    ConfigurationParameterPropertyIds.PushButtonBehaviour, PushButtonBehaviours.OnOff);
            // These five use the factory overload that takes no explicit default, so their
            // starting value comes from the factory.
            MaxLightLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.MaxLightLevel);
            MinLightLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.MinLightLevel);
            SwitchOnMode = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.SwitchOnMode);
            SwitchOnLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.SwitchOnLevel);
            Tolerance = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.Tolerance);
        }
        private IParameterFactory ParameterFactory { get; }

        /// <summary>
        /// Type decides which parameters count in Equals and also seeds the hash. It is fixed at
        /// construction and passed on to clones.
        /// </summary>
        private EsmxType Type { get; }

        [Esmd]
        [Esms]
        public PcsParameter<bool> DayLightRegulation { get; }
        [Esmd]
        [Esms]
        public PcsParameter<ushort> RegulationValue { get; }
        [Esmd]
        public PcsParameter<bool> LsAutomaticSwitchOff { get; }
        [Esmd]
        public PcsParameter<bool> LsAutomaticSwitchOn { get; }
        [Esmd]
        [Esms]
        public PcsParameter<bool> MotionDetection { get; }
        [Esmd]
        [Esms]
        public PcsParameter<ushort> SwitchOffDelayTime { get; }
        [Esmd]
        [Esms]
        public PcsParameter<bool> MdAutomaticSwitchOn { get; }
        [Esmd]
        [Esms]

        public PcsParameter<bool> StandByLevelState { get; }
        [Esmd]
        public PcsParameter<byte> StandByLevel { get; }
        [Esmd]
        [Esms]
        public PcsParameter<ushort> StandByTime { get; }
        [Esmd]
        [Esms]

        public PcsParameter<StatesAfterFailure> StateAfterPowerFailure { get; }
        [Esmd]
        [Esms]

        public PcsParameter<PushButtonBehaviours> PushButtonBehaviour { get; }
        [Esmd]

        public PcsParameter<byte> MaxLightLevel { get; }
        [Esmd]

        public PcsParameter<byte> MinLightLevel { get; }
        [Esmd]
        [Esms]
        public PcsParameter<byte> SwitchOnMode { get; }
        [Esmd]
        [Esms]
        public PcsParameter<byte> SwitchOnLevel { get; }
        [Esmd]
        [Esms]
        public PcsParameter<byte> Tolerance { get; }

        /// <summary>
        /// Builds a fresh instance with the same factory and type, then copies the raw Data of
        /// every parameter property. Because Clone ignores the device type filter, values hidden by
        /// that filter are copied too.
        /// </summary>
        public ConfigParameters Clone()
        {
            var other = new ConfigParameters(ParameterFactory, Type);
            var pcsParams = this.GetPcsParameterList(true);
            var otherPcsParams = other.GetPcsParameterList(true);

            foreach (var param in pcsParams)
            {
                // ToArray creates a new array, so later edits to the clone's data do not reach
                // this instance. The keys always match because both dictionaries come from the
                // properties of the same class.
                otherPcsParams[param.Key].Data = param.Value.Data.ToArray();
            }
            return other;
        }

        public override bool Equals(object obj)
        {
            // The as cast turns null or any other type into null, so those inputs return false.
            var other = obj as ConfigParameters;
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from the enum value of Type, then for each parameter multiplies by 397
                // and XORs in that parameter's hash. For example, a Type value of 2 becomes 794
                // before it is XORed with DayLightRegulation's hash.
                var hashCode = (int) Type;
                hashCode = (hashCode*397) ^ (DayLightRegulation?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (RegulationValue?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (Tolerance?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (LsAutomaticSwitchOff?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (LsAutomaticSwitchOn?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (MotionDetection?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (SwitchOffDelayTime?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (MdAutomaticSwitchOn?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (StandByLevelState?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (StandByLevel?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (StandByTime?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (StateAfterPowerFailure?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (PushButtonBehaviour?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (MaxLightLevel?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (MinLightLevel?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (SwitchOnLevel?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Types are compared first because the filtered parameter sets depend on the type. Once
        /// the types match, both dictionaries have the same keys, so the lookup in other cannot
        /// miss. Every parameter must then equal its same-named counterpart through
        /// PcsParameter.Equals.
        /// </summary>
        private bool Equals(ConfigParameters other)
        {
            if (Type != other.Type)
            {
                return false;
            }
            var pcsParams = this.GetPcsParameterList();
            var otherPcsParams = other.GetPcsParameterList();

            foreach (var param in pcsParams)
            {
                if (!otherPcsParams[param.Key].Equals(param.Value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Scans the public properties of the runtime type and keeps the ones assignable to
        /// PcsParameter, so the private ParameterFactory and Type properties never appear. Each
        /// entry is keyed by property name, e.g. "Tolerance". When ignoreEsmxType is true, every
        /// such property is kept.
        /// </summary>
        public Dictionary<string, PcsParameter> GetPcsParameterList(bool ignoreEsmxType = false)
        {
            var pcsParameters = new Dictionary<string, PcsParameter>();
            foreach (var propertyInfo in GetType().GetProperties())
            {
                if (typeof (PcsParameter).IsAssignableFrom(propertyInfo.PropertyType))
                {
                    // Every parameter property here carries Esmd, so Dali keeps all seventeen.
                    // Switch drops the five that lack Esms: LsAutomaticSwitchOff,
                    // LsAutomaticSwitchOn, StandByLevel, MaxLightLevel and MinLightLevel. Unknown
                    // keeps everything, and any other type value gives an empty dictionary.
                    if (ignoreEsmxType || (Type == EsmxType.Dali && propertyInfo.GetCustomAttribute<EsmdAttribute>() != null) ||
                        (Type == EsmxType.Switch && propertyInfo.GetCustomAttribute<EsmsAttribute>() != null) || Type == EsmxType.Unknown)
                    {
                        // The value is read from this instance, so the dictionary holds the live
                        // parameter objects. Writing their Data, as Clone does for the new copy,
                        // changes the owning instance.
                        pcsParameters.Add(propertyInfo.Name, propertyInfo.GetValue(this) as PcsParameter);
                    }
                }
            }
            return pcsParameters;
        }
    }
}
