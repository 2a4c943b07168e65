using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewPresenter
{
    /// <summary>
    /// Shows the pages of the app with the master-detail page (MasterDetailView) as the main page.
    /// The "RequestType" of a request's presentation values says where a page goes: Root replaces
    /// the detail, Modal goes on the modal stack, Clean closes all modal pages and then pushes,
    /// and any other request pushes the page on the topmost navigation: the top modal page's,
    /// else the detail's. Requests that come while a navigation runs (a view model shown while its
    /// page loads, for one) follow once it is done. A view model gets its Cleanup when its page
    /// leaves the app for good.
    /// </summary>
    public class MasterDetailViewPresenter : MvxFormsPagePresenter
    {
        private readonly Queue<Func<Task>> _pendingNavigations = new Queue<Func<Task>>();
        private bool _isNavigating;
        private Application _observedApp;

        public MasterDetailPage RootMasterDetailPage => App?.MainPage as MasterDetailPage;

        private Application App => MvxFormsApp ?? Application.Current;

        private INavigation ModalNavigation => App?.MainPage?.Navigation;

        public override void Show(MvxViewModelRequest request)
        {
            Navigate(() => ShowAsync(request));
        }

        public override void ChangePresentation(MvxPresentationHint hint)
        {
            switch (hint)
            {
                case CloseModalPresentationHint closeModalHint:
                    Navigate(() => CloseModalAsync(closeModalHint.ViewModelToCloseType));
                    return;
                case GoBackToHomePresentationHint _:
                    Navigate(GoBackToHomeAsync);
                    return;
            }

            base.ChangePresentation(hint);
        }

        public override void Close(IMvxViewModel viewModel)
        {
            Navigate(() => ClosePageAsync(page => page.BindingContext == viewModel));
        }

        /// <summary>
        /// The page on top: the top modal page, else the detail's current page.
        /// </summary>
        public Page TryGetTopmostView()
        {
            var top = ModalNavigation?.ModalStack.LastOrDefault() ?? RootMasterDetailPage?.Detail ?? App?.MainPage;
            return (top as NavigationPage)?.CurrentPage ?? top;
        }

        public BaseViewModel TryGetTopmostViewModel()
        {
            return TryGetTopmostView()?.BindingContext as BaseViewModel;
        }

        /// <summary>
        /// Called after each page is shown, with the page of the shown view model.
        /// </summary>
        protected virtual void OnPagePresented(Page page)
        {
        }

        private void Navigate(Func<Task> navigation)
        {
            if (_isNavigating)
            {
                _pendingNavigations.Enqueue(navigation);
                return;
            }

            var task = NavigateAsync(navigation);
            if (task.IsCompleted)
            {
                // Surfaces a failure to the caller.
                task.GetAwaiter().GetResult();
                return;
            }

            task.ContinueWith(t => Mvx.Error("Navigation failed: {0}", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task NavigateAsync(Func<Task> navigation)
        {
            _isNavigating = true;
            try
            {
                ObserveApp();
                await navigation();
                while (_pendingNavigations.Count > 0)
                {
                    await _pendingNavigations.Dequeue()();
                }
            }
            finally
            {
                _isNavigating = false;
            }
        }

        private async Task ShowAsync(MvxViewModelRequest request)
        {
            var presentation = request.ViewModelType.GetCustomAttribute<ViewModelPresentationAttribute>();
            var topmostView = TryGetTopmostView();
            if (presentation?.PresentationType == ViewModelPresentationType.AllowSingleInstanceOnTop &&
                topmostView?.BindingContext?.GetType() == request.ViewModelType)
            {
                // The new instance takes the place of the one on top.
                await ClosePageAsync(page => page == topmostView);
            }

            var page = LoadPage(request);
            if (page == null)
            {
                return;
            }

            await PresentAsync(page, GetRequestType(request));
            OnPagePresented(page);
        }

        private async Task PresentAsync(Page page, RequestType requestType)
        {
            var app = App;
            var root = RootMasterDetailPage;

            if (page is MasterDetailPage || requestType == RequestType.MasterDetail)
            {
                ReplaceMainPage(page);
                return;
            }

            // Without a master-detail page the page goes on the main page's navigation, or
            // becomes the main page.
            if (requestType == RequestType.PreAppStart ||
                root == null && (requestType == RequestType.Root || !(app.MainPage is NavigationPage)))
            {
                ReplaceMainPage(CreateNavigationPage(page));
                return;
            }

            switch (requestType)
            {
                case RequestType.Root when root != null:
                    var oldDetail = root.Detail;
                    root.Detail = CreateNavigationPage(page);
                    CleanupPage(oldDetail);
                    HideMaster(root);
                    return;
                case RequestType.Modal:
                    await ModalNavigation.PushModalAsync(CreateNavigationPage(page));
                    return;
                case RequestType.Clean:
                    await PopModalsAsync(0);
                    break;
            }

            var navigationPage = ModalNavigation.ModalStack.LastOrDefault() as NavigationPage
                                 ?? root?.Detail as NavigationPage
                                 ?? app.MainPage as NavigationPage;
            if (navigationPage == null)
            {
                // The detail still holds its placeholder page.
                var oldDetail = root.Detail;
                root.Detail = CreateNavigationPage(page);
                CleanupPage(oldDetail);
            }
            else
            {
                await navigationPage.PushAsync(page);
            }

            if (root != null)
            {
                HideMaster(root);
            }
        }

        /// <summary>
        /// Closes the topmost modal page whose view model has the given type, with the modal pages
        /// above it; without one, the page of that type shown in a navigation (a picker shown
        /// non-modal).
        /// </summary>
        private async Task CloseModalAsync(Type viewModelType)
        {
            var modalStack = ModalNavigation?.ModalStack ?? new List<Page>();
            for (var index = modalStack.Count - 1; index >= 0; index--)
            {
                if (PagesOf(modalStack[index]).First().BindingContext?.GetType() == viewModelType)
                {
                    await PopModalsAsync(index);
                    return;
                }
            }

            await ClosePageAsync(page => page.BindingContext?.GetType() == viewModelType);
        }

        private async Task ClosePageAsync(Func<Page, bool> isPageToClose)
        {
            var modalStack = ModalNavigation?.ModalStack ?? new List<Page>();
            var containers = modalStack.Reverse().ToList();
            containers.Add(RootMasterDetailPage?.Detail ?? App?.MainPage);

            foreach (var container in containers.Where(c => c != null))
            {
                var pages = PagesOf(container);
                var page = pages.LastOrDefault(isPageToClose);
                if (page == null)
                {
                    continue;
                }

                var modalIndex = modalStack.ToList().IndexOf(container);
                if (page == pages[0] && modalIndex >= 0)
                {
                    await PopModalsAsync(modalIndex);
                }
                else if (page == pages[0])
                {
                    Mvx.Warning("The first page of the detail stays: {0}", page.GetType().Name);
                }
                else if (page == pages[pages.Count - 1])
                {
                    await container.Navigation.PopAsync();
                }
                else
                {
                    container.Navigation.RemovePage(page);
                    CleanupPage(page);
                }

                return;
            }

            Mvx.Warning("No page to close");
        }

        private async Task GoBackToHomeAsync()
        {
            await PopModalsAsync(0);
            if (RootMasterDetailPage?.Detail is NavigationPage detail)
            {
                await detail.PopToRootAsync();
            }
        }

        /// <summary>
        /// Pops the modal pages down to the given index of the modal stack.
        /// </summary>
        private async Task PopModalsAsync(int index)
        {
            while (ModalNavigation != null && ModalNavigation.ModalStack.Count > index)
            {
                await ModalNavigation.PopModalAsync();
            }
        }

        private void ReplaceMainPage(Page page)
        {
            var oldMainPage = App.MainPage;
            App.MainPage = page;
            if (oldMainPage != null)
            {
                CleanupPage(oldMainPage);
            }
        }

        private NavigationPage CreateNavigationPage(Page page)
        {
            var navigationPage = new NavigationPage(page)
            {
                BarBackgroundColor = Styles.SyrovioColor,
                BarTextColor = Styles.MainLightTextColor
            };
            navigationPage.Popped += OnPagePopped;
            navigationPage.PoppedToRoot += OnPagesPoppedToRoot;
            return navigationPage;
        }

        private static void HideMaster(MasterDetailPage root)
        {
            if (root.IsPresented)
            {
                root.IsPresented = false;
            }
        }

        private static RequestType GetRequestType(MvxViewModelRequest request)
        {
            string value = null;
            return request.PresentationValues?.TryGetValue(BaseViewModel.RequestTypeKey, out value) == true &&
                   Enum.TryParse(value, out RequestType requestType)
                ? requestType
                : RequestType.None;
        }

        /// <summary>
        /// The pages a navigation page holds, bottom first, or the page itself.
        /// </summary>
        private static IReadOnlyList<Page> PagesOf(Page container)
        {
            return container is NavigationPage navigationPage
                ? navigationPage.Navigation.NavigationStack
                : new[] { container };
        }

        /// <summary>
        /// Gives the view models of a page that left the app their Cleanup.
        /// </summary>
        private static void CleanupPage(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage:
                    foreach (var stackedPage in navigationPage.Navigation.NavigationStack.ToList())
                    {
                        CleanupPage(stackedPage);
                    }
                    return;
                case MasterDetailPage masterDetailPage:
                    CleanupPage(masterDetailPage.Detail);
                    break;
                case TabbedPage tabbedPage:
                    foreach (var tab in tabbedPage.Children.Where(t => t.BindingContext != tabbedPage.BindingContext))
                    {
                        CleanupPage(tab);
                    }
                    break;
            }

            (page?.BindingContext as BaseViewModel)?.Cleanup();
        }

        private void ObserveApp()
        {
            var app = App;
            if (app == _observedApp)
            {
                return;
            }

            if (_observedApp != null)
            {
                _observedApp.ModalPopped -= OnModalPopped;
            }

            _observedApp = app;
            if (app != null)
            {
                app.ModalPopped += OnModalPopped;
            }
        }

        private static void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            CleanupPage(e.Modal);
        }

        private static void OnPagePopped(object sender, NavigationEventArgs e)
        {
            CleanupPage(e.Page);
        }

        private static void OnPagesPoppedToRoot(object sender, NavigationEventArgs e)
        {
            foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages)
            {
                CleanupPage(page);
            }
        }
    }
}
