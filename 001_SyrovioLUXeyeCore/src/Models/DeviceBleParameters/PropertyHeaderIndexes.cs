/*
 * Byte offsets of the header fields, running from TopicId at 0 to Address at 4.
 */
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    public enum PropertyHeaderIndexes
    {
        TopicId = 0,
        PropertyId = 1,
        Flags = 2,
        PackageSize = 3,
        Address = 4
    }
}
