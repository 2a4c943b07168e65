using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectProjectView : BaseView
    {
      public SelectProjectView()
      {
        // Builds the toolbar, search bar and project list declared in XAML.
        InitializeComponent();
      }
    }
}
