/*
 * Code-behind whose constructor only loads the view's layout from its XAML markup.
 */
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class ProjectsListView : BaseView
    {
        public ProjectsListView()
        {
            InitializeComponent();
        }
    }
}
