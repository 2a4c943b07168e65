/*
 * Base splash activity that shows the SplashScreen layout with the status bar hidden. Once
 * MvvmCross setup finishes, it starts MainActivity with a copy of its own launch intent. The copy
 * keeps the action and data, so a file opened with the app reaches MainActivity as it arrived.
 */
using Android.App;
using MvvmCross.Droid.Views;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Droid
{
  public abstract class SplashScreenBase : MvxSplashScreenActivity
  {
    protected SplashScreenBase()
      : base(Resource.Layout.SplashScreen)
    {
    }

    protected override void RequestWindowFeatures()
    {
      base.RequestWindowFeatures();
      Window.DecorView.SystemUiVisibility = Android.Views.StatusBarVisibility.Hidden;
    }

    public override void InitializationComplete()
    {
      // Guards against the callback arriving more than once, which would start MainActivity a
      // second time.
      if (_isInitializationComplete)
      {
        return;
      }

      _isInitializationComplete = true;
      var intent = new Android.Content.Intent(Intent);
      intent.SetClass(ApplicationContext, typeof(MainActivity));
      StartActivity(intent);
    }

    private bool _isInitializationComplete;
  }
}
