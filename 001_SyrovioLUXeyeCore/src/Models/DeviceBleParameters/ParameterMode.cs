/*
 * Poti is 0 and App is 1, the same pairing as the PotiPosition and AppValue internal properties.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum ParameterMode
    {
        Poti = 0,
        App = 1
    }
}
