/*
 * Sets up the MvvmCross container at startup. It registers services, data stores, the controller
 * manager, event aggregation and platform helpers, then sets the master-detail view model as the
 * app start. The local database is checked before Initialize returns. Most registrations are lazy
 * singletons, built on first resolve.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MvvmCross.Plugins.File;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.DataStores;
using Prism.Events;
using Syrovio.LUXeye.Core.Models.DeviceBleParameters;
using Syrovio.LUXeye.Core.Services;
using Syrovio.LUXeye.Core.Utils;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewPresenter;
using MvvmCross.Forms.Presenter.Core;

namespace Syrovio.LUXeye.Core {
    public class SyrovioMvxApp : MvxApplication {
        public override void Initialize() {
            // Every creatable type whose name ends in Service is registered under each of its
            // interfaces as a lazy singleton.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.LazyConstructAndRegisterSingleton<ILuxEyeControllerManager, LuxEyeControllerManager>();
            // This is a factory rather than a singleton: each resolve asks for the current active
            // controller's factory and gives null when no controller is active.
            Mvx.RegisterType<IParameterFactory>(
                () => Mvx.Resolve<ILuxEyeControllerManager>().ActiveController?.ParameterFactory);

            Mvx.LazyConstructAndRegisterSingleton<IEventAggregator, EventAggregator>();
            // Registered as a type, so each resolve builds a new component, unlike the singleton
            // aggregator above.
            Mvx.RegisterType<IEventAggregatorComponent, EventAggregatorComponent>();

            Mvx.LazyConstructAndRegisterSingleton<IMvxFormsPageLoader, ViewLoader>();
            Mvx.LazyConstructAndRegisterSingleton<IConfigurationDataStore, ConfigurationDataStore>();
            Mvx.LazyConstructAndRegisterSingleton<ICommissioningDataStore, CommissioningDataStore>();
            Mvx.LazyConstructAndRegisterSingleton<ICurrentCommissioningDataStore, CurrentCommissioningDataStore>();
            Mvx.LazyConstructAndRegisterSingleton<IProjectDataStore, ProjectDataStore>();

            // Has to be resolved in order to be ready for Migration.
            Mvx.LazyConstructAndRegisterSingleton<KnownDeviceDataStore, KnownDeviceDataStore>();
            // Both interfaces map to the one KnownDeviceDataStore instance registered above, not
            // to separate objects.
            Mvx.LazyConstructAndRegisterSingleton<IPasswordDataStore>(() => Mvx.Resolve<KnownDeviceDataStore>());
            Mvx.LazyConstructAndRegisterSingleton<IKnownDeviceDataStore>(() => Mvx.Resolve<KnownDeviceDataStore>());

            Mvx.LazyConstructAndRegisterSingleton<IPlatformSpecificCalls, PlatformSpecificCalls>();
            Mvx.LazyConstructAndRegisterSingleton<ICommandQueue, CommandQueue>();

            RegisterAppStart<MasterDetailViewModel>();
            Track.TryToIdentify();

            DropObsoleteDatabaseIfNecessary();
        }

        private void DropObsoleteDatabaseIfNecessary() {
            var fileStore = Mvx.Resolve<IMvxFileStore>();
            var dbMigrator = new DatabaseMigrator(Mvx.Resolve<IConnectionProvider>(), fileStore);
            // Wait blocks startup until the check finishes and wraps any failure in an
            // AggregateException.
            dbMigrator.DropObsoleteDatabaseIfNecessaryAsync().Wait();
        }

        protected override IMvxViewModelLocator CreateDefaultViewModelLocator() {
            return new SyrovioViewModelLocator();
        }
    }
}
