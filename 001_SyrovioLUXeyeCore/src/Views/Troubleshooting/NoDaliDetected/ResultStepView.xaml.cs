/*
 * Code-behind for a troubleshooting step derived from BaseStepView; it only loads its XAML layout.
 */
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views.Troubleshooting.NoDaliDetected
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ResultStepView : BaseStepView
  {
    public ResultStepView()
    {
      // Creates the children declared in the XAML; because the XAML is compiled, markup errors
      // show at build time rather than here.
      InitializeComponent();
    }
  }
}
