// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and its platform: loads the
// Forms application, keeps its main page and modal pages (sending them Appearing and
// Disappearing as they come and go, once the activity's content is attached to its window after
// its first resume) and passes the activity's lifecycle to the application
// (Start after the first start, Sleep on stop, Resume on a later start).
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Support.V7.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application _application;
        Platform _platform;
        bool _started;

        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            Application.SetCurrentApplication(application);
            var platform = _platform = new Platform();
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

        protected override void OnResume()
        {
            base.OnResume();
            // As on Android, the content view attaches to the window after the resume has run.
            if (_platform != null && !_platform.IsAttached)
                global::Android.StandIn.MainLoop.Post(_platform.Attach);
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        /// <summary>
        /// The application-wide navigation: the main page and the modal pages over it. Page
        /// navigation needs a NavigationPage, as on Android. Pages coming on screen get Appearing
        /// and pages leaving it Disappearing, as their renderers would send: the main page or top
        /// modal with the master and detail of a master-detail page, the current page of a
        /// navigation or tabbed page, also when those change.
        /// </summary>
        sealed class Platform : INavigation
        {
            readonly List<Page> _modals = new List<Page>();
            readonly HashSet<Page> _onScreen = new HashSet<Page>();
            readonly HashSet<Page> _watched = new HashSet<Page>();
            Page _root;

            public IReadOnlyList<Page> ModalStack => _modals;

            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            Page Top => _modals.Count > 0 ? _modals[_modals.Count - 1] : _root;

            public bool IsAttached { get; private set; }

            public void Attach()
            {
                IsAttached = true;
                Appear(Top);
            }

            public void SetPage(Page page)
            {
                if (page == _root)
                    return;
                Disappear(Top);
                _modals.Clear();
                _root = page;
                Appear(page);
            }

            public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

            public Task PushModalAsync(Page modal, bool animated)
            {
                Disappear(Top);
                _modals.Add(modal);
                Appear(modal);
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                var modal = _modals[_modals.Count - 1];
                _modals.RemoveAt(_modals.Count - 1);
                Disappear(modal);
                Appear(Top);
                return Task.FromResult(modal);
            }

            void Appear(Page page)
            {
                if (page == null || !IsAttached || !_onScreen.Add(page))
                    return;
                Watch(page);
                ((IPageController)page).SendAppearing();
                foreach (var child in Shown(page))
                    Appear(child);
            }

            void Disappear(Page page)
            {
                if (page == null || !_onScreen.Remove(page))
                    return;
                foreach (var child in Shown(page))
                    Disappear(child);
                ((IPageController)page).SendDisappearing();
            }

            static IEnumerable<Page> Shown(Page page)
            {
                switch (page)
                {
                    case MasterDetailPage masterDetail:
                        return new[] { masterDetail.Master, masterDetail.Detail };
                    case NavigationPage navigation:
                        return new[] { navigation.CurrentPage };
                    case TabbedPage tabbed:
                        return new[] { tabbed.CurrentPage };
                    default:
                        return new Page[0];
                }
            }

            /// <summary>
            /// A container's shown page is swapped when it changes while the container is on
            /// screen.
            /// </summary>
            void Watch(Page page)
            {
                if (!(page is MasterDetailPage || page is NavigationPage || page is TabbedPage) || !_watched.Add(page))
                    return;
                var before = new List<Page>(Shown(page));
                page.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName != nameof(MasterDetailPage.Detail) && e.PropertyName != nameof(MasterDetailPage.Master)
                        && e.PropertyName != nameof(NavigationPage.CurrentPage))
                        return;
                    var now = new List<Page>(Shown(page));
                    if (_onScreen.Contains(page))
                    {
                        foreach (var gone in before)
                            if (!now.Contains(gone))
                                Disappear(gone);
                        foreach (var come in now)
                            Appear(come);
                    }
                    before = now;
                };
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
