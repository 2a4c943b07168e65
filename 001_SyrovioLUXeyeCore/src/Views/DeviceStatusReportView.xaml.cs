/*
 * Code-behind for a XAML-defined view built on BaseView, with no logic beyond loading its markup.
 */
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Controls.Cells;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceStatusReportView : BaseView
    {
        public DeviceStatusReportView()
        {
            // Builds the controls declared in the XAML, which is compiled at build time.
            InitializeComponent();
        }
    }
}
