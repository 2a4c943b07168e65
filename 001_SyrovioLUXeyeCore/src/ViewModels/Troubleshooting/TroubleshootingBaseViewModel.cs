/*
 * Base class for troubleshooting flows that build up a list of step view models. Each step reports
 * back to the subclass through OnStepComplete. ShowResult appends the shared result step, whose
 * email action sends an HTML report built from every step in Steps. Steps are added on the main
 * thread through the platform call. Cleanup calls OnCleanUp once on each step, with the result
 * step handled separately so it runs only once.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Text;
using MvvmCross.Platform;
using MvvmCross.Plugins.Email;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.ViewModels.Troubleshooting.NoDALIDetected;

namespace Syrovio.LUXeye.Core.ViewModels.Troubleshooting
{
    public abstract class TroubleshootingBaseViewModel : ConnectionBaseViewModel
    {
        protected readonly IDeviceErrorService _deviceErrorService;

        public ResultStepViewModel ResultStepViewModel { get; set; }
        /// <summary>
        /// Typed as object, but Cleanup and GetHtml cast every entry to BaseStepViewModel.
        /// </summary>
        public ObservableCollection<object> Steps { get; set; }

        protected TroubleshootingBaseViewModel(IDeviceErrorService deviceErrorService)
        {
            _deviceErrorService = deviceErrorService;
            Steps = new ObservableCollection<object>();

            ResultStepViewModel = new ResultStepViewModel(LocalizationService, SendEmailAction);
        }

        private void SendEmailAction(ResultStepViewModel resultStepViewModel)
        {
            // Composes an HTML email with empty recipient and copy fields, Title as the subject
            // and GetHtml as the body.
            Mvx.Resolve<IMvxComposeEmailTask>().ComposeEmail(
                    string.Empty, string.Empty,
                    Title,
                    GetHtml(),
                    true,
                    AppResources.SendResult
            );
        }

        protected T AddStep<T>() where T : BaseStepViewModel
        {
            // Builds the step through the IoC container so its constructor dependencies are
            // injected, then wires its completion back to OnStepComplete.
            var step = Mvx.IocConstruct<T>();
            step.WhenCompleteAction = OnStepComplete;
            AddStepToList(step);
            return step;
        }

        private void AddStepToList<T>(T step) where T : BaseStepViewModel
        {
            // The add is posted to the main thread, so the step may not be in Steps yet when
            // AddStep returns.
            Mvx.Resolve<IPlatformSpecificCalls>().BeginInvokeOnMainThread(() => { Steps.Add(step); });
        }

        private void AddStep(BaseStepViewModel step)
        {
            step.WhenCompleteAction = OnStepComplete;
            AddStepToList(step);
        }

        public abstract void OnStepComplete(BaseStepViewModel completedStep);

        protected void ShowResult()
        {
      AddStep(ResultStepViewModel);
        }

        public override Task Cleanup()
        {
            foreach (var step in Steps)
            {
                // The result step is skipped here because it is cleaned just below, whether or not
                // it was ever added.
                if (step != ResultStepViewModel)
                {
                    ((BaseStepViewModel)step).OnCleanUp();
                }
            }

            ResultStepViewModel?.OnCleanUp();
            return base.Cleanup();
        }

        public string GetHtml()
        {
            var sbResult = new StringBuilder(string.Format("<h1>Troubleshooting - {0}</h1>", Title));
            foreach(var step in Steps)
            {
                sbResult.Append(((BaseStepViewModel)step).GetHtml());
            }

            return sbResult.ToString();
        }
    }
}
