// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels): view models, their locator and lifecycle.
// A view model is built by the IoC container (constructor injection) and then started; navigation
// from a view model builds an MvxViewModelRequest and hands it, on the main thread, to the
// registered IMvxViewPresenter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        void Start();
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Start()
        {
        }

        /// <summary>
        /// parameterValuesObject may be an IMvxBundle, a string dictionary or an object whose public
        /// properties become the request's parameter values.
        /// </summary>
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null,
            MvxRequestedBy requestedBy = null) where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), parameterValuesObject, presentationBundle, requestedBy);
        }

        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null, IMvxBundle presentationBundle = null,
            MvxRequestedBy requestedBy = null)
        {
            var request = new MvxViewModelRequest(viewModelType, ToBundle(parameterValuesObject),
                presentationBundle ?? new MvxBundle(), requestedBy ?? MvxRequestedBy.Unknown);
            Mvx.Trace("Showing ViewModel {0}", viewModelType.Name);
            var presenter = Mvx.Resolve<IMvxViewPresenter>();
            MvxMainThread.Run(() => presenter.Show(request));
            return true;
        }

        protected bool ChangePresentation(MvxPresentationHint hint)
        {
            var presenter = Mvx.Resolve<IMvxViewPresenter>();
            MvxMainThread.Run(() => presenter.ChangePresentation(hint));
            return true;
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            return ChangePresentation(new MvxClosePresentationHint(viewModel));
        }

        private static IMvxBundle ToBundle(object parameterValuesObject)
        {
            switch (parameterValuesObject)
            {
                case null:
                    return new MvxBundle();
                case IMvxBundle bundle:
                    return bundle;
                case IDictionary<string, string> dictionary:
                    return new MvxBundle(dictionary);
            }
            var values = parameterValuesObject.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(parameterValuesObject)?.ToString());
            return new MvxBundle(values);
        }
    }

    public interface IMvxViewModelLocator
    {
        IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState);

        IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState);
    }

    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        public virtual IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(viewModelType);
            RunViewModelLifecycle(viewModel, parameterValues, savedState);
            return viewModel;
        }

        public virtual IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            RunViewModelLifecycle(viewModel, parameterValues, savedState);
            return viewModel;
        }

        /// <summary>
        /// The view models here take their parameters from elsewhere (no Init/ReloadState methods),
        /// so the lifecycle is the start.
        /// </summary>
        protected void RunViewModelLifecycle(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            viewModel.Start();
        }
    }
}
