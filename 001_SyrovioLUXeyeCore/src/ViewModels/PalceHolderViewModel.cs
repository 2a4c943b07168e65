/*
 * Placeholder page marked for AppType.User that only exposes a fixed text.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    using Contracts;
    using global::Syrovio.LUXeye.Core.Utils;

    [Permission(AppType.User)]
    public class PalceHolderViewModel : ConnectionBaseViewModel
    {
        public string Text => "View 2";
    }
}
