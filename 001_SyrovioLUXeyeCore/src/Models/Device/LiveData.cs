/*
 * Groups the readings a device reports while running. Each reading is a factory-created parameter
 * keyed by a live data property id, and the device errors come from a separate factory method. The
 * properties have no setters, so the parameter objects stay fixed after construction and only
 * their values can change.
 */
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Errors;

namespace Syrovio.LUXeye.Core.Models.Device
{
    public class LiveData
    {
        public LiveData(IParameterFactory parameterFactory)
        {
            DeviceErrors = parameterFactory.CreateDeviceErrorsParameter();
            ActualLightSensorValue =
                parameterFactory.CreateParameter<int>(LiveDataPropertyIds.ActualLightSensorValue);
            // The two enum parameters start at UnknownState rather than the enum's default value.
            // The int and byte parameters use the factory overload that takes no explicit default.
            LightRegulationStatus =
                parameterFactory.CreateParameter<LightRegulationState>(
                    LiveDataPropertyIds.LightRegulationStatus, LightRegulationState.UnknownState);
            OperationTimerPower = parameterFactory.CreateParameter<int>(LiveDataPropertyIds.OperationTimerPower);
            ReferenceValue = parameterFactory.CreateParameter<int>(LiveDataPropertyIds.ReferenceValue);
            PhysMinLevel = parameterFactory.CreateParameter<byte>(LiveDataPropertyIds.PhysMinLevel);
            PirTestMode = parameterFactory.CreateParameter<PirTestModeState>(
                    LiveDataPropertyIds.PirTestMode, PirTestModeState.UnknownState);
            CalculatedRegulationValue = parameterFactory.CreateParameter<int>(LiveDataPropertyIds.CalculatedRegulationValue);
        }

        public DeviceErrors DeviceErrors { get; }

        public PcsParameter<int> ReferenceValue { get; }

        public PcsParameter<int> OperationTimerPower { get; }

        public PcsParameter<int> ActualLightSensorValue { get; }

        public PcsParameter<byte> PhysMinLevel { get; }

        public PcsParameter<LightRegulationState> LightRegulationStatus { get; }

        public PcsParameter<PirTestModeState> PirTestMode { get; }

        public PcsParameter<int> CalculatedRegulationValue { get; }
    }
}
