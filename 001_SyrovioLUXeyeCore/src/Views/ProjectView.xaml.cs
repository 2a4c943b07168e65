/*
 * Code-behind for a BaseView page whose constructor only builds its compiled XAML layout.
 */
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Controls.Cells;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectView : BaseView
    {
        public ProjectView()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
