/*
 * A placeholder troubleshooting flow for lamp failure: it adds no steps and does nothing when a
 * step completes.
 */
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.LampFailure
{
    class LampFailureTroubleshootingViewModel : TroubleshootingBaseViewModel
    {
        public LampFailureTroubleshootingViewModel(IDeviceErrorService deviceErrorService) : base(deviceErrorService)
        {

        }

        public override void OnStepComplete(BaseStepViewModel completedStep)
        {
        }
    }
}
