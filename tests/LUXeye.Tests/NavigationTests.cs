/*
 * Drives MasterDetailViewPresenter directly, without the app harness. The constructor builds a
 * container holding a probe application, the ViewLoader page loader and a presenter bound to a
 * bare master-detail application. Each test has a probe view model show another probe, then
 * inspects the modal stack or the detail page. ProbeView is the page the tests expect the loader
 * to pick for ProbeViewModel.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewPresenter;
using Syrovio.LUXeye.Core.Views;
using Xamarin.Forms;
using Xunit;

namespace LUXeye.Tests
{
    public class NavigationTests
    {
        private readonly Application _app;
        private readonly ProbeViewModel _host = new ProbeViewModel();

        public NavigationTests()
        {
            TestPlatformServices.Install();
            // Registrations follow the container setup; the presenter comes last because it needs
            // _app.
            MvxSimpleIoCContainer.Initialize();
            Mvx.RegisterSingleton<IMvxApplication>(new ProbeApp());
            Mvx.RegisterSingleton<IMvxFormsPageLoader>(new ViewLoader());
            _app = new Application
            {
                MainPage = new MasterDetailPage { Master = new ContentPage { Title = "menu" }, Detail = new ContentPage() }
            };
            // The presenter pushes onto the MainPage of this application; registering it is how
            // the view model's Show calls reach it here.
            Mvx.RegisterSingleton<IMvxViewPresenter>(new MasterDetailViewPresenter { MvxFormsApp = _app });
        }

        // A modal request goes on the modal stack, and the view model's Cancel closes it again.
        [Fact]
        public void ModalPageClosesOnCancel()
        {
            _host.ShowModalViewModel<ProbeViewModel>();

            // The modal request wraps the page in a NavigationPage on the modal stack of MainPage;
            // the page's binding context is the view model that was shown.
            var modal = Assert.IsType<NavigationPage>(Assert.Single(_app.MainPage.Navigation.ModalStack));
            var shown = Assert.IsType<ProbeViewModel>(Assert.IsType<ProbeView>(modal.CurrentPage).BindingContext);

            // Cancel is protected, so CallCancel exposes it; both the pop and the Cleanup call are
            // expected to follow.
            shown.CallCancel();

            Assert.Empty(_app.MainPage.Navigation.ModalStack);
            Assert.True(shown.IsCleanedUp);
        }

        // The parameter of a navigation is the shown view model's ClassParameter.
        [Fact]
        public void ParameterReachesTheShownViewModel()
        {
            var parameter = new ProbeViewModel.Parameter();

            _host.ShowViewModel<ProbeViewModel>(parameter);

            // A plain show replaces the ContentPage set in the constructor with a NavigationPage
            // whose current page is bound to the new view model.
            var detail = Assert.IsType<NavigationPage>(((MasterDetailPage)_app.MainPage).Detail);
            var shown = Assert.IsType<ProbeViewModel>(detail.CurrentPage.BindingContext);
            Assert.Same(parameter, shown.ReceivedParameter);
        }
    }

    public class ProbeApp : MvxApplication
    {
    }

    public class ProbeViewModel : BaseViewModel
    {
        /// <summary>
        /// Exposes the protected ClassParameter, so the test can check that it is the very instance
        /// passed to ShowViewModel.
        /// </summary>
        public BaseViewModelParameter ReceivedParameter => ClassParameter;

        public bool IsCleanedUp { get; private set; }

        public void CallCancel() => Cancel();

        /// <summary>
        /// Records that Cleanup ran, then keeps the base behaviour.
        /// </summary>
        public override System.Threading.Tasks.Task Cleanup()
        {
            IsCleanedUp = true;
            return base.Cleanup();
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter() : base(false)
            {
            }
        }
    }

    /// <summary>
    /// An empty page type; the tests only check that it is picked for ProbeViewModel and bound to
    /// it.
    /// </summary>
    public class ProbeView : BaseView
    {
    }
}
