/*
 * Adapts the base Configuration's flat properties onto a ConfigInfo and a ConfigParameters. Each
 * getter and setter reads or writes the Value of the matching underlying parameter. Attributes
 * keep both holders out of SQLite and JSON mapping. The public constructor builds both holders
 * with an empty name and description and then applies the SingleOffice profile. Clone uses the
 * private constructor and supplies cloned holders instead.
 */
using Newtonsoft.Json;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;
using SQLite;

namespace Syrovio.LUXeye.Core.Models.Device.Configuration
{
    public class ConfigurationParametersProxy : Configuration
    {
        /// <summary>
        /// Chaining to the private constructor sets Type, and ConfigParameters is then built with
        /// the same type. SetProfile is called only after both holders exist, because every
        /// overridden property dereferences them.
        /// </summary>
        public ConfigurationParametersProxy(IParameterFactory parameterFactory, EsmxType type) 
            : this(type)
        {
            Info = new ConfigInfo(string.Empty, string.Empty, parameterFactory);
            ConfigParameters = new ConfigParameters(parameterFactory, type);
            this.SetProfile(ProfileType.SingleOffice);
        }

        /// <summary>
        /// Sets only Type. Info and ConfigParameters must be assigned, as Clone does, before any
        /// overridden property is used.
        /// </summary>
        private ConfigurationParametersProxy(EsmxType type)
        {
            Type = type;
        }

        [Ignore]
        [JsonIgnore]
        public ConfigInfo Info { get; private set; }
        /// <summary>
        /// Name and Description are stored in the ConfigInfo parameters, so assigning Name writes
        /// Info.Name.Value directly.
        /// </summary>
        public override string Name
        {
            get => Info.Name.Value;
            set => Info.Name.Value = value;
        }
        public override string Description
        {
            get => Info.Description.Value;
            set => Info.Description.Value = value;
        }

        [Ignore]
        [JsonIgnore]
        public ConfigParameters ConfigParameters { get; private set; }
        /// <summary>
        /// This override and the ones that follow forward to the same-named parameter's Value with
        /// no extra checks. For example, setting Tolerance to 5 stores 5 in
        /// ConfigParameters.Tolerance.
        /// </summary>
        public override bool DayLightRegulation
        {
            get => ConfigParameters.DayLightRegulation.Value;
            set => ConfigParameters.DayLightRegulation.Value = value;
        }
        public override PushButtonBehaviours PushButtonBehaviour
        {
            get => ConfigParameters.PushButtonBehaviour.Value;
            set => ConfigParameters.PushButtonBehaviour.Value = value;
        }
        public override bool LsAutomaticSwitchOff
        {
            get => ConfigParameters.LsAutomaticSwitchOff.Value;
            set => ConfigParameters.LsAutomaticSwitchOff.Value = value;
        }
        public override bool LsAutomaticSwitchOn
        {
            get => ConfigParameters.LsAutomaticSwitchOn.Value;
            set => ConfigParameters.LsAutomaticSwitchOn.Value = value;
        }
        public override byte MaxLightLevel
        {
            get => ConfigParameters.MaxLightLevel.Value;
            set => ConfigParameters.MaxLightLevel.Value = value;
        }
        public override bool MdAutomaticSwitchOn
        {
            get => ConfigParameters.MdAutomaticSwitchOn.Value;
            set => ConfigParameters.MdAutomaticSwitchOn.Value = value;
        }
        public override byte MinLightLevel
        {
            get => ConfigParameters.MinLightLevel.Value;
            set => ConfigParameters.MinLightLevel.Value = value;
        }
        public override bool MotionDetection
        {
            get => ConfigParameters.MotionDetection.Value;
            set => ConfigParameters.MotionDetection.Value = value;
        }
        public override ushort RegulationValue
        {
            get => ConfigParameters.RegulationValue.Value;
            set => ConfigParameters.RegulationValue.Value = value;
        }
        public override byte StandByLevel
        {
            get => ConfigParameters.StandByLevel.Value;
            set => ConfigParameters.StandByLevel.Value = value;
        }
        public override bool StandByLevelState
        {
            get => ConfigParameters.StandByLevelState.Value;
            set => ConfigParameters.StandByLevelState.Value = value;
        }
        public override ushort StandByTime
        {
            get => ConfigParameters.StandByTime.Value;
            set => ConfigParameters.StandByTime.Value = value;
        }
        public override StatesAfterFailure StateAfterPowerFailure
        {
            get => ConfigParameters.StateAfterPowerFailure.Value;
            set => ConfigParameters.StateAfterPowerFailure.Value = value;
        }
        public override byte SwitchOnLevel
        {
            get => ConfigParameters.SwitchOnLevel.Value;
            set => ConfigParameters.SwitchOnLevel.Value = value;
        }
        public override byte SwitchOnMode
        {
            get => ConfigParameters.SwitchOnMode.Value;
            set => ConfigParameters.SwitchOnMode.Value = value;
        }
        public override ushort SwitchOffDelayTime
        {
            get => ConfigParameters.SwitchOffDelayTime.Value;
            set => ConfigParameters.SwitchOffDelayTime.Value = value;
        }
        public override byte Tolerance
        {
            get => ConfigParameters.Tolerance.Value;
            set => ConfigParameters.Tolerance.Value = value;
        }


        /// <summary>
        /// The clone shares Type but gets separate parameter objects from ConfigParameters.Clone
        /// and Info.Clone, so editing the clone leaves this instance unchanged. Id is not carried
        /// over.
        /// </summary>
        public override Configuration Clone()
        {
            return new ConfigurationParametersProxy(Type) { ConfigParameters = ConfigParameters.Clone(), Info = Info.Clone() };
        }

        public override bool Equals(object obj)
        {
            var other = obj as ConfigurationParametersProxy;
            // Compares the type-filtered parameter sets, the name and description values, and
            // Type. Id does not take part.
            return other != null && ConfigParameters.Equals(other.ConfigParameters) && Info.Equals(other.Info)
                   && Type == other.Type;
        }

        public override int GetHashCode()
        {
            unchecked {
                // Seeds the hash with Id, then folds in Type, Info and ConfigParameters by
                // multiplying by 397 and XORing. A null holder contributes 0.
                var hashCode = Id;  
                hashCode = (hashCode * 397) ^ (int) Type;
                hashCode = (hashCode * 397) ^ (Info?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (ConfigParameters?.GetHashCode() ?? 0);
                return hashCode;
            }
        }
    }
}
