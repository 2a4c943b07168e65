/*
 * Holds three string production parameters: serial number, code and default configuration. Each is
 * created by the factory from its property id without an explicit default.
 */
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;

namespace Syrovio.LUXeye.Core.Models.Device
{
    public class Production
    {
        public Production(IParameterFactory parameterFactory)
        {
            DefaultConfig = parameterFactory.CreateParameter<string>(ProductionPropertyIds.DefaultConfig);
            SerialNumber = parameterFactory.CreateParameter<string>(ProductionPropertyIds.SerialNumber);
            Code = parameterFactory.CreateParameter<string>(ProductionPropertyIds.Code);
        }

        /// <summary>
        /// Unlike the other models here, these properties have public setters, so callers can
        /// replace a whole parameter object after construction.
        /// </summary>
        public PcsParameter<string> SerialNumber { get; set; }

        public PcsParameter<string> Code { get; set; }

        public PcsParameter<string> DefaultConfig { get; set; }
    }
}
