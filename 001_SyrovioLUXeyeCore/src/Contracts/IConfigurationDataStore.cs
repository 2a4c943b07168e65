/*
 * Configuration store that adds lookups of preset configurations for a device type, either all of
 * them or one by name.
 */
using System.Collections.Generic;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Models.Device.Configuration;

namespace Syrovio.LUXeye.Core.Contracts
{
    public interface IConfigurationDataStore : IDataStore<Models.Device.Configuration.Configuration>
    {
        IReadOnlyList<Configuration> GetPresetConfigurations(EsmxType deviceType);
        Configuration GetPresetConfiguration(string name, EsmxType deviceType);
    }
}
