/*
 * Which commissionings are picked: the last one, all of them, or a selection.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    public enum CommissiongsSelectionType
    {
        LastCommissioning,
        AllCommissionings,
        SelectedCommissionings
    }
}
