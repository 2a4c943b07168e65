/*
 * Code-behind for a Xamarin.Forms view whose layout comes from its paired XAML.
 */
using Acr.UserDialogs;
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class CommissioningsListView
    {
        public CommissioningsListView()
        {
            // Builds the XAML-declared controls; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
