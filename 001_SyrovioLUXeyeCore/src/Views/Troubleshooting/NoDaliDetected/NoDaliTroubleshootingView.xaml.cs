/*
 * Code-behind for a troubleshooting page that adds no logic to BaseView and only loads its XAML
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Core.ViewModels;
using Syrovio.LUXeye.Core.ViewModels;

namespace Syrovio.LUXeye.Core.Views.Troubleshooting.NoDaliDetected
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class NoDaliTroubleshootingView : BaseView
  {
    public NoDaliTroubleshootingView()
    {
      // Builds the controls declared in the XAML; named elements stay null until this runs.
      InitializeComponent();
    }
  }
}
