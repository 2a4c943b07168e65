/*
 * Four peripheral kinds with implicit values 0 to 3, Lamp first.
 */
namespace Syrovio.LUXeye.Core.Models.Device
{
    public enum PeripheralType
    {
        Lamp,
        Button,
        PresenceSensor,
        LightSensor
    }
}
