/*
 * Code-behind for a BaseView page whose constructor only loads its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views.HomeTabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsTabView : BaseView
    {
        public NotificationsTabView()
        {
            // Builds the paired XAML's controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
