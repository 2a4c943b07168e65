// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and its platform: loads the
// Forms application, keeps its main page and modal pages (sending them Appearing and
// Disappearing as they come and go) and passes the activity's lifecycle to the application
// (Start after the first start, Sleep on stop, Resume on a later start).
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Support.V7.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application _application;
        bool _started;

        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            Application.SetCurrentApplication(application);
            var platform = new Platform();
            platform.SetPage(application.MainPage);
            application.NavigationProxy.Inner = platform;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    platform.SetPage(application.MainPage);
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null)
                return;
            if (_started)
                _application.SendResume();
            else
                _application.SendStart();
            _started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        /// <summary>
        /// The application-wide navigation: the main page and the modal pages over it. Page
        /// navigation needs a NavigationPage, as on Android.
        /// </summary>
        sealed class Platform : INavigation
        {
            readonly List<Page> _modals = new List<Page>();
            Page _root;

            public IReadOnlyList<Page> ModalStack => _modals;

            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            Page Top => _modals.Count > 0 ? _modals[_modals.Count - 1] : _root;

            public void SetPage(Page page)
            {
                if (page == _root)
                    return;
                (Top as IPageController)?.SendDisappearing();
                _modals.Clear();
                _root = page;
                (page as IPageController)?.SendAppearing();
            }

            public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

            public Task PushModalAsync(Page modal, bool animated)
            {
                (Top as IPageController)?.SendDisappearing();
                _modals.Add(modal);
                ((IPageController)modal).SendAppearing();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                var modal = _modals[_modals.Count - 1];
                _modals.RemoveAt(_modals.Count - 1);
                ((IPageController)modal).SendDisappearing();
                (Top as IPageController)?.SendAppearing();
                return Task.FromResult(modal);
            }

            public void InsertPageBefore(Page page, Page before) => throw NoGlobalNavigation();

            public Task<Page> PopAsync() => throw NoGlobalNavigation();

            public Task<Page> PopAsync(bool animated) => throw NoGlobalNavigation();

            public Task PopToRootAsync() => throw NoGlobalNavigation();

            public Task PopToRootAsync(bool animated) => throw NoGlobalNavigation();

            public Task PushAsync(Page page) => throw NoGlobalNavigation();

            public Task PushAsync(Page page, bool animated) => throw NoGlobalNavigation();

            public void RemovePage(Page page) => throw NoGlobalNavigation();

            static System.InvalidOperationException NoGlobalNavigation() =>
                new System.InvalidOperationException("Page navigation is not supported globally on Android, please use a NavigationPage.");
        }
    }
}
