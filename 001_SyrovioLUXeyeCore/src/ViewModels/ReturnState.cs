/*
 * Cancel is 0, so a default ReturnState reads as Cancel.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    public enum ReturnState
    {
        Cancel,
        Ok,
        Save,
        Error,
        Back
    }

}
