// Stand-in for MvvmCross 5 (MvvmCross.Forms.Presenter.Core): the Forms application base, the page
// loader and the page presenter.
// The page loader turns a request for "XViewModel" into the page type named "XPage" (GetPageName,
// overridable) found in the view model's assembly, builds it with its public parameterless
// constructor, and sets its BindingContext to the view model loaded through the registered
// IMvxApplication's locator.
// The presenter shows a page by pushing it on MvxFormsApp.MainPage's navigation, making the page
// (in a NavigationPage) the main page when there is none yet. Derived presenters override Show,
// ChangePresentation, Close, LoadPage (request -> page through the IMvxFormsPageLoader) and
// PresentPage (where a loaded page goes).
using System;
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenter.Core
{
    public class MvxFormsApp : Application
    {
    }

    public interface IMvxFormsPageLoader
    {
        Page LoadPage(MvxViewModelRequest request);
    }

    public class MvxFormsPageLoader : IMvxFormsPageLoader
    {
        public virtual Page LoadPage(MvxViewModelRequest request)
        {
            var pageName = GetPageName(request);
            var pageType = request.ViewModelType.Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == pageName && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract);
            if (pageType == null)
            {
                Mvx.Error("Page not found for {0}", pageName);
                return null;
            }

            var page = (Page)Activator.CreateInstance(pageType);
            var viewModel = Mvx.Resolve<IMvxApplication>()
                .FindViewModelLocator(request)
                .Load(request.ViewModelType, new MvxBundle(request.ParameterValues), null);
            page.BindingContext = viewModel;
            return page;
        }

        protected virtual string GetPageName(MvxViewModelRequest request)
        {
            return request.ViewModelType.Name.Replace("ViewModel", "Page");
        }
    }

    public class MvxFormsPagePresenter : IMvxViewPresenter
    {
        public MvxFormsPagePresenter()
        {
        }

        public MvxFormsPagePresenter(Application mvxFormsApp)
        {
            MvxFormsApp = mvxFormsApp;
        }

        public Application MvxFormsApp { get; set; }

        public virtual void Show(MvxViewModelRequest request)
        {
            var page = LoadPage(request);
            if (page != null)
                PresentPage(page, request);
        }

        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint closeHint)
            {
                Close(closeHint.ViewModelToClose);
                return;
            }
            Mvx.Warning("Hint ignored {0}", hint.GetType().Name);
        }

        /// <summary>Pops the top page when it shows the given view model.</summary>
        public virtual void Close(IMvxViewModel viewModel)
        {
            var navigationPage = MvxFormsApp?.MainPage as NavigationPage;
            if (navigationPage?.CurrentPage?.BindingContext != viewModel)
            {
                Mvx.Warning("Ignoring close for {0}: it is not the top page", viewModel?.GetType().Name);
                return;
            }
            navigationPage.PopAsync();
        }

        protected virtual Page LoadPage(MvxViewModelRequest request)
        {
            return Mvx.Resolve<IMvxFormsPageLoader>().LoadPage(request);
        }

        protected virtual void PresentPage(Page page, MvxViewModelRequest request)
        {
            if (MvxFormsApp.MainPage is NavigationPage navigationPage)
                navigationPage.PushAsync(page);
            else
                MvxFormsApp.MainPage = new NavigationPage(page);
        }
    }
}

namespace MvvmCross.Forms.Presenter.Core.Attributes
{
    // Only imported by the app's files; nothing of it is used.
    internal static class NamespacePlaceholder
    {
    }
}

namespace MvvmCross.Forms.Views
{
    // Only imported by the app's files; nothing of it is used.
    internal static class NamespacePlaceholder
    {
    }
}
