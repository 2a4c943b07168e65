/*
 * Holds a configuration's name and description as two factory-made string parameters, and keeps
 * the factory so that Clone can build an independent copy from the current values. Equality
 * compares the two string values, while the hash combines the parameter objects' own hashes.
 */
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;

namespace Syrovio.LUXeye.Core.Models.Device.Configuration
{
    public class ConfigInfo
    {
        public ConfigInfo(string name, string description, IParameterFactory parameterFactory)
        {
            Name = parameterFactory.CreateParameter(ConfigurationInfoPropertyIds.Name, name);
            Description = parameterFactory.CreateParameter(ConfigurationInfoPropertyIds.Description, description);
            ParameterFactory = parameterFactory;
        }
        public PcsParameter<string> Name { get; }
        public PcsParameter<string> Description { get; }

        private IParameterFactory ParameterFactory { get; }


        public ConfigInfo Clone()
        {
            // The current values are passed back through the constructor, so the copy gets new
            // parameter objects instead of sharing these.
            return new ConfigInfo(Name.Value, Description.Value, ParameterFactory);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ConfigInfo;
            return other != null && Name.Value == other.Name.Value && Description.Value == other.Description.Value;
        }

        protected bool Equals(ConfigInfo other)
        {
            return Equals(Name, other.Name) && Equals(Description, other.Description);
        }

        public override int GetHashCode()
        {
            unchecked {
                // Multiplying the name hash by 397 before the XOR means swapping name and
                // description gives a different result. The unchecked block lets the product wrap
                // instead of throwing on overflow.
                return ((Name?.GetHashCode() ?? 0) * 397) ^ (Description?.GetHashCode() ?? 0);
            }
        }
    }
}
