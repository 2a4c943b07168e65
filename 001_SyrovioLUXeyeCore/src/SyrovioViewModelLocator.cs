/*
 * Locates view models. It keeps one lazily built instance each of the agreement and user details
 * view models for the life of the locator, and hands every other type to the default locator.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System;
using Syrovio.LUXeye.Core.ViewModels;

namespace Syrovio.LUXeye.Core
{
    public class SyrovioViewModelLocator : MvxDefaultViewModelLocator, IMvxViewModelLocator
    {
        private readonly Lazy<AgreementViewModel> _agreementViewModel = CreateLazyInitializer<AgreementViewModel>();
        private readonly Lazy<UserDetailsViewModel> _userDetailsViewModel = CreateLazyInitializer<UserDetailsViewModel>();

        /// <summary>
        /// Lazy in its default mode builds the instance once, even if several threads ask at the
        /// same time, and builds it through the container so constructor dependencies are injected.
        /// </summary>
        private static Lazy<T> CreateLazyInitializer<T>() {
            return new Lazy<T>(Mvx.IocConstruct<T>);
        }

        public override IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState) {
            if (viewModelType == typeof(AgreementViewModel)) {
                var vm = _agreementViewModel.Value;
                // The cached instance has its lifecycle run again with the new parameters and
                // saved state on each Load.
                RunViewModelLifecycle(vm, parameterValues, savedState);
                return vm;
            }

            if (viewModelType == typeof(UserDetailsViewModel)) {
                var vm = _userDetailsViewModel.Value;
                RunViewModelLifecycle(vm, parameterValues, savedState);
                return vm;
            }

            return base.Load(viewModelType, parameterValues, savedState);
        }

        public override IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState) {
            RunViewModelLifecycle(viewModel, parameterValues, savedState);
            return viewModel;
        }
    }
}
