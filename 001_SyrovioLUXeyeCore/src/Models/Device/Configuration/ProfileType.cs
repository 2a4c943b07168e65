/*
 * Six profile kinds; SingleOffice is zero and so is the default value.
 */
namespace Syrovio.LUXeye.Core.Models.Device.Configuration
{
    public enum ProfileType
    {
        SingleOffice,
        OpenPlanOffice,
        MeetingRoom,
        Toilet,
        Corridors,
        Stairs
    }
}
