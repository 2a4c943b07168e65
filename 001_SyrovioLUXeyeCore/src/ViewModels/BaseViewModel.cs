using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.ViewPresenter;

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    /// Base of the app's view models: title and busy state, the page lifecycle that the views and
    /// the app drive (Loaded, Resumed, Suspended, Cleanup), and navigation. A navigation parameter
    /// is handed over in MemoryCache under the target view model's type name; the target takes it
    /// out on Start and keeps it as ClassParameter.
    /// </summary>
    public abstract class BaseViewModel : MvxViewModel
    {
        public const string RequestTypeKey = "RequestType";

        /// <summary>
        /// Shared between all view models for values that outlive one page: navigation parameters
        /// under the target's type name, and other entries under keys of their own.
        /// </summary>
        public static readonly Dictionary<string, object> MemoryCache = new Dictionary<string, object>();

        private string _title;
        private bool _isBusy;
        private BaseViewModelParameter _classParameter;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public virtual bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// The parameter this view model was shown with, or null when it was shown without one.
        /// </summary>
        protected BaseViewModelParameter ClassParameter => _classParameter;

        protected ILocalizationService LocalizationService => GetService<ILocalizationService>();

        protected T GetService<T>() where T : class
        {
            return Mvx.Resolve<T>();
        }

        /// <summary>
        /// Takes the parameter handed over for this view model's type out of MemoryCache, so a
        /// later show without a parameter does not find an old one. A view model that is started
        /// again gets the parameter of its new show.
        /// </summary>
        public override void Start()
        {
            base.Start();

            var key = GetType().Name;
            MemoryCache.TryGetValue(key, out var parameter);
            MemoryCache.Remove(key);
            _classParameter = parameter as BaseViewModelParameter;
        }

        /// <summary>
        /// The view got this view model as its binding context.
        /// </summary>
        public virtual void Loaded()
        {
        }

        /// <summary>
        /// The view appeared, or the app came back to the front with this view on top.
        /// </summary>
        public virtual void Resumed()
        {
        }

        /// <summary>
        /// The view disappeared, or the app went to sleep with this view on top.
        /// </summary>
        public virtual void Suspended()
        {
        }

        /// <summary>
        /// The view was closed for good.
        /// </summary>
        public virtual Task Cleanup()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes this view model's page.
        /// </summary>
        public virtual void Close()
        {
            Close(this);
        }

        /// <summary>
        /// Closes the modal page of this view model's type, else its page shown in a navigation.
        /// </summary>
        protected virtual void Cancel()
        {
            ChangePresentation(new CloseModalPresentationHint(GetType()));
        }

        /// <summary>
        /// Closes all modal pages and goes back to the first page of the detail.
        /// </summary>
        protected void GoBackHome()
        {
            ChangePresentation(new GoBackToHomePresentationHint());
        }

        /// <summary>
        /// Public so that a view model can be shown on behalf of another (see
        /// DevicePasswordViewModel.Show). Without a parameter, one put into MemoryCache beforehand
        /// is handed over.
        /// </summary>
        public void ShowViewModel<T>(BaseViewModelParameter parameter = null) where T : IMvxViewModel
        {
            Show<T>(parameter, RequestType.None);
        }

        public void ShowModalViewModel<T>(BaseViewModelParameter parameter = null) where T : IMvxViewModel
        {
            Show<T>(parameter, RequestType.Modal);
        }

        /// <summary>
        /// Closes all modal pages first.
        /// </summary>
        public void ShowAsCleanViewModel<T>(BaseViewModelParameter parameter = null) where T : IMvxViewModel
        {
            Show<T>(parameter, RequestType.Clean);
        }

        /// <summary>
        /// Replaces the pages of the master-detail's detail.
        /// </summary>
        public void ShowAsRootViewModel<T>() where T : IMvxViewModel
        {
            Show<T>(null, RequestType.Root);
        }

        private void Show<T>(BaseViewModelParameter parameter, RequestType requestType) where T : IMvxViewModel
        {
            if (parameter != null)
            {
                MemoryCache[typeof(T).Name] = parameter;
            }

            var presentation = new MvxBundle(new Dictionary<string, string> { { RequestTypeKey, requestType.ToString() } });
            base.ShowViewModel<T>(null, presentation);
        }
    }
}
