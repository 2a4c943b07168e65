/*
 * Applies a preset lighting profile to a device configuration by overwriting its fields in place.
 * One extension method first writes the settings that all profiles share, then uses a switch on
 * the profile to write the profile-specific values. Every profile checks the controller type, and
 * only the three office and meeting profiles branch on Dali for push button behaviour. Time values
 * are seconds written as minute products. An unknown profile or a controller type outside the
 * accepted range throws, but only after the shared fields have already been changed.
 */
using System;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters.Configuration;

namespace Syrovio.LUXeye.Core.Models.Device.Configuration
{
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Name and Description both receive the enum member name, so SingleOffice yields
        /// "SingleOffice" for each. Nothing is rolled back on exception, so callers that need the
        /// old values must keep a copy before calling.
        /// </summary>
        public static void SetProfile(this Configuration configuration, ProfileType profileType)
        {
            configuration.Name = profileType.ToString();
            configuration.Description = profileType.ToString();

            // The controller type is read from the configuration itself and is never written here,
            // so it decides the profile branches and limits.
            var controllerType = configuration.Type;

            // Shared defaults for every profile: full light range 1 to 100, switch-on at level
            // 100, light sensor may switch off but not on, and motion detection enabled. No case
            // below changes these fields.
            configuration.StateAfterPowerFailure = StatesAfterFailure.On;
            configuration.MaxLightLevel = 100;
            configuration.MinLightLevel = 1;
            // SwitchOnMode is stored as a byte, so the enum is cast to its underlying value.
            configuration.SwitchOnMode = (byte)SwitchOnModeState.Level;
            configuration.SwitchOnLevel = 100;
            configuration.LsAutomaticSwitchOff = true;
            configuration.LsAutomaticSwitchOn = false;
            configuration.MotionDetection = true;

            // Each case writes the same set of fields, so no field keeps a value from a profile
            // applied earlier.
            switch (profileType)
            {
                case ProfileType.SingleOffice:

                    // The range check relies on the enum values: only controller types from Switch
                    // through Dali, inclusive, pass. Renumbering EsmxType changes which types are
                    // accepted.
                    if (controllerType < EsmxType.Switch || controllerType > EsmxType.Dali)
                    {
                        throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType, null);
                    }
                    // Dali controllers get the plain OnOff push button behaviour in the office and
                    // meeting room profiles. All other accepted types get On.
                    configuration.PushButtonBehaviour = controllerType == EsmxType.Dali
                        ? PushButtonBehaviours.OnOff
                        : PushButtonBehaviours.On;

                    configuration.DayLightRegulation = true;
                    configuration.RegulationValue = 80;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    // 15 * 60 = 900 s, a 15 minute switch-off delay.
                    configuration.SwitchOffDelayTime = 15 * 60;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 5 * 60;
                    configuration.StandByLevelState = false;
                    break;
                // Open plan office matches the single office except that stand-by lasts 60 * 60 =
                // 3600 s and StandByLevelState is true.
                case ProfileType.OpenPlanOffice:

                    if (controllerType < EsmxType.Switch || controllerType > EsmxType.Dali)
                    {
                        throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType, null);
                    }
                    configuration.PushButtonBehaviour = controllerType == EsmxType.Dali
                        ? PushButtonBehaviours.OnOff
                        : PushButtonBehaviours.On;

                    configuration.DayLightRegulation = true;
                    configuration.RegulationValue = 80;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 15 * 60;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 60 * 60;
                    configuration.StandByLevelState = true;
                    break;
                // Meeting room matches the single office except that motion detection does not
                // switch the light on automatically.
                case ProfileType.MeetingRoom:

                    if (controllerType < EsmxType.Switch || controllerType > EsmxType.Dali)
                    {
                        throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType, null);
                    }
                    configuration.PushButtonBehaviour = controllerType == EsmxType.Dali
                        ? PushButtonBehaviours.OnOff
                        : PushButtonBehaviours.On;

                    configuration.DayLightRegulation = true;
                    configuration.RegulationValue = 80;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = false;
                    configuration.SwitchOffDelayTime = 15 * 60;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 5 * 60;
                    configuration.StandByLevelState = false;
                    break;
                // Toilets, corridors and stairs always use the On push button behaviour, including
                // for Dali, and turn daylight regulation off with the regulation value at 100.
                case ProfileType.Toilet:

                    if (controllerType < EsmxType.Switch || controllerType > EsmxType.Dali)
                    {
                        throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType, null);
                    }
                    configuration.PushButtonBehaviour = PushButtonBehaviours.On;

                    configuration.DayLightRegulation = false;
                    configuration.RegulationValue = 100;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 15 * 60;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 5 * 60;
                    configuration.StandByLevelState = true;
                    break;

                // Corridors use a shorter 300 s switch-off delay and a low stand-by level of 10.
                case ProfileType.Corridors:

                    if (controllerType < EsmxType.Switch || controllerType > EsmxType.Dali)
                    {
                        throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType, null);
                    }
                    configuration.PushButtonBehaviour = PushButtonBehaviours.On;
                    configuration.DayLightRegulation = false;
                    configuration.RegulationValue = 100;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 5 * 60;
                    configuration.StandByLevel = 10;
                    // 65535 is the largest ushort. The cast is needed because the conditional
                    // expression is an int. Dali gets 65535; the rest get 300 s.
                    configuration.StandByTime = (ushort)(controllerType == EsmxType.Dali
                        ? 65535
                        : 5 * 60);
                    configuration.StandByLevelState = true;
                    break;

                // Stairs keep the stand-by level at 50 for 60 s after the 300 s switch-off delay.
                case ProfileType.Stairs:

                    if (controllerType < EsmxType.Switch || controllerType > EsmxType.Dali)
                    {
                        throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType, null);
                    }
                    configuration.PushButtonBehaviour = PushButtonBehaviours.On;

                    configuration.DayLightRegulation = false;
                    configuration.RegulationValue = 100;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 5 * 60; // By default 5 Minutes
                    configuration.StandByLevel = 50;
                    configuration.StandByTime = 60;
                    configuration.StandByLevelState = true;
                    break;
                // Reached for any ProfileType value without a case, including values cast from
                // integers.
                default:
                    throw new ArgumentOutOfRangeException(nameof(profileType), profileType, null);
            }
        }
    }
}
