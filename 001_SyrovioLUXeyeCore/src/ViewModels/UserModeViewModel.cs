/*
 * Minimal view model for the user mode screen; it only sets its title.
 */
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class UserModeViewModel : BaseViewModel
    {
        public UserModeViewModel()
        {
            Title = AppResources.UserMode;
        }
    }
}
