/*
 * An empty troubleshooting flow: it adds no steps, sets no title, and its step-completion handler
 * ignores every completed step.
 */
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting.DaliNoise
{
    class DaliNoiseTroubleshootingViewModel : TroubleshootingBaseViewModel
    {
        public DaliNoiseTroubleshootingViewModel(IDeviceErrorService deviceErrorService) : base(deviceErrorService)
        {

        }

        public override void OnStepComplete(BaseStepViewModel completedStep)
        {

        }
    }
}
