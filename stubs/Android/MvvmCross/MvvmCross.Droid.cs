// Stand-in for MvvmCross 5's Android parts (MvvmCross.Droid, MvvmCross.Platform.Droid): the Android
// setup and its steps in their order, the splash screen that runs it, and the Android view
// interfaces.
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;
using MvvmCross.Plugins.Email;
using MvvmCross.Plugins.File;
using MvvmCross.Plugins.File.Droid;
using MvvmCross.Droid.Platform;

namespace MvvmCross.Platform.Droid
{
    public interface IMvxAndroidGlobals
    {
        Context ApplicationContext { get; }
    }
}

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxStartActivityForResult
    {
        void MvxInternalStartActivityForResult(Intent intent, int requestCode);
    }

    public interface IMvxAndroidView : IMvxLayoutInflaterHolder, IMvxStartActivityForResult
    {
        object DataContext { get; set; }

        IMvxViewModel ViewModel { get; set; }

        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>
    /// Shows its layout, runs the app's setup (the one MvxAndroidSetup subclass in the splash
    /// screen's assembly, built with the application context) off the main thread once per
    /// application, and then calls InitializationComplete on the main thread.
    /// </summary>
    public abstract class MvxSplashScreenActivity : Activity
    {
        static Context _initializedFor;
        static Task _initialization;
        readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId)
        {
            _resourceId = resourceId;
        }

        protected virtual void RequestWindowFeatures()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            RequestWindowFeatures();
            base.OnCreate(bundle);
            SetContentView(_resourceId);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_initializedFor != ApplicationContext)
            {
                _initializedFor = ApplicationContext;
                var setup = CreateSetup();
                _initialization = Task.Run(setup.Initialize);
            }
            _initialization.ContinueWith(t => MainLoop.Post(() =>
            {
                if (t.IsFaulted)
                    ExceptionDispatchInfo.Capture(t.Exception.GetBaseException()).Throw();
                InitializationComplete();
            }));
        }

        public virtual void InitializationComplete()
        {
        }

        MvxAndroidSetup CreateSetup()
        {
            var setupType = GetType().Assembly.GetTypes()
                .SingleOrDefault(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract);
            if (setupType == null)
                throw new InvalidOperationException("No setup (an MvxAndroidSetup) in " + GetType().Assembly.GetName().Name);
            return (MvxAndroidSetup)Activator.CreateInstance(setupType, ApplicationContext);
        }
    }
}

namespace MvvmCross.Droid.Platform
{
    using MvvmCross.Droid.Views;

    /// <summary>
    /// The app's Android setup. Initialize runs the steps in this order: IoC (a fresh container;
    /// the setup is registered as IMvxAndroidGlobals), the debug trace, the plugins (the File
    /// plugin on the app's files folder, the Email plugin), the app (CreateApp, registered as
    /// IMvxApplication, then Initialize), the view presenter (registered as
    /// IMvxAndroidViewPresenter), and last InitializeLastChance.
    /// </summary>
    public abstract class MvxAndroidSetup : IMvxAndroidGlobals
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public Context ApplicationContext { get; }

        public virtual void Initialize()
        {
            InitializeIoC();
            Mvx.RegisterSingleton<IMvxTrace>(CreateDebugTrace());
            InitializePlugins();
            var app = CreateApp();
            Mvx.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
            Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(CreateViewPresenter());
            InitializeLastChance();
        }

        protected virtual void InitializeIoC()
        {
            MvxSimpleIoCContainer.Initialize();
            Mvx.RegisterSingleton<IMvxAndroidGlobals>(this);
        }

        protected abstract IMvxTrace CreateDebugTrace();

        protected virtual void InitializePlugins()
        {
            var fileStore = new MvxAndroidFileStore();
            Mvx.RegisterSingleton<IMvxFileStore>(fileStore);
            Mvx.RegisterSingleton<IMvxFileStoreAsync>(fileStore);
            Mvx.RegisterSingleton<IMvxComposeEmailTask>(new MvxComposeEmailTaskStandIn());
        }

        protected abstract IMvxApplication CreateApp();

        protected abstract IMvxAndroidViewPresenter CreateViewPresenter();

        protected virtual void InitializeLastChance()
        {
        }
    }
}

namespace MvvmCross.Plugins.File.Droid
{
    /// <summary>
    /// The File plugin on Android: relative paths are taken in the app's files folder.
    /// </summary>
    public class MvxAndroidFileStore : MvxFileStoreBase
    {
        public MvxAndroidFileStore()
            : base(Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext.FilesDir.Path)
        {
        }
    }
}
