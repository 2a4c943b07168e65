// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels): the application object and its app start.
// For the platform setup, in this order:
//   MvxSimpleIoCContainer.Initialize();                      // fresh IoC
//   Mvx.RegisterSingleton<IMvxTrace>(CreateDebugTrace());    // trace
//   plugins: Mvx.RegisterSingleton<IMvxFileStore>(a MvxFileStoreBase subclass on the app's files folder),
//            Mvx.RegisterSingleton<IMvxComposeEmailTask>(new MvxComposeEmailTaskStandIn()), ...
//   var app = CreateApp(); Mvx.RegisterSingleton<IMvxApplication>(app); app.Initialize();
//   the view presenter (registered as IMvxViewPresenter), then InitializeLastChance.
// Pages find their view models through the registered IMvxApplication: FindViewModelLocator(request).
// RegisterAppStart<T> registers an IMvxAppStart whose Start() shows T through the IMvxViewPresenter.
using System;
using System.Collections.Generic;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();

        IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request);
    }

    public interface IMvxAppStart
    {
        void Start();
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start()
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), new MvxBundle(), new MvxBundle(), MvxRequestedBy.Unknown);
            Mvx.Resolve<IMvxViewPresenter>().Show(request);
        }
    }

    public abstract class MvxApplication : IMvxApplication
    {
        private IMvxViewModelLocator _defaultLocator;

        public virtual void Initialize()
        {
        }

        /// <summary>The default locator, created once by CreateDefaultViewModelLocator.</summary>
        public IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request)
        {
            return _defaultLocator ?? (_defaultLocator = CreateDefaultViewModelLocator());
        }

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new MvxDefaultViewModelLocator();
        }

        /// <summary>The creatable types of the assembly that holds the application class.</summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.CreatableTypes();
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }
    }
}
