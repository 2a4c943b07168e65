/*
 * Code-behind for a XAML-defined view deriving from BaseView, with no logic beyond loading its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Controls.Cells;


namespace Syrovio.LUXeye.Core.Views
{
    public partial class ReportsView : BaseView
    {
        public ReportsView()
        {
            // Loads the paired XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
