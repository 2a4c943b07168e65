/*
 * Leave is 0 and Join is 1, used as values of a node event type.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters.Network
{
    public enum EventType
    {
        Leave = 0x00,
        Join = 0x01
    }
}
