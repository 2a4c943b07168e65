/*
 * Simulates the light state characteristic on top of the light level mock, which owns the lamp.
 * Written commands become SwitchOn or SwitchOff calls on the level mock. Reads work out On or Off
 * from the current level instead of keeping a separate state, so a level written through the level
 * characteristic also shows here. This characteristic cannot be subscribed to.
 */
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Models.Device;
using Syrovio.LUXeye.Core.Utils;

namespace Syrovio.LUXeye.Core.Demo.Characteristics
{
    /// <summary>
    /// Switches the lamp that the light level characteristic holds, and reads as On or Off.
    /// </summary>
    public class LightStateCharacteristicMock : CharacteristicMock
    {
        private readonly LightLevelCharacteristicMock _lightLevel;

        public LightStateCharacteristicMock(LightLevelCharacteristicMock lightLevel) :
            base(UuidRegistry.Gatt.Characteristic.LightState, "LightStateCharacteristic", true, true, false)
        {
            _lightLevel = lightLevel;
            // Sets Value from the lamp, which the level mock has already switched on in its own
            // constructor, so the first read returns On.
            Read();
        }

        public override void Write(byte[] data)
        {
            // States not listed leave the lamp unchanged, but Read below still refreshes Value.
            switch ((LightState)data[0])
            {
                case LightState.Off:
                    _lightLevel.SwitchOff();
                    break;
                case LightState.On:
                    _lightLevel.SwitchOn();
                    break;
                case LightState.Toggle:
                    if (_lightLevel.IsOn)
                    {
                        _lightLevel.SwitchOff();
                    }
                    else
                    {
                        _lightLevel.SwitchOn();
                    }
                    break;
                // Calls SwitchOn directly and does not go through the level mock's Write. As a
                // result, regulation is not marked as disabled by the user before it is reported
                // as running.
                case LightState.ActivateLightRegulation:
                    _lightLevel.SwitchOn();
                    _lightLevel.SetLightRegulationStatus(LightRegulationState.LightOnAndRunning);
                    break;
            }

            // Value becomes the resulting On or Off state, not the written command. For example,
            // writing Toggle while the lamp is on reads back Off.
            Read();
        }

        /// <summary>
        /// Runs before every ReadAsync, so the state always follows the current level.
        /// </summary>
        protected override void Read()
        {
            Value = new[] { (byte)(_lightLevel.IsOn ? LightState.On : LightState.Off) };
        }
    }
}
