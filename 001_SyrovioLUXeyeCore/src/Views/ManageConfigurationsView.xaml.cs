/*
 * Xamarin.Forms page derived from BaseView whose constructor only loads its XAML-declared layout.
 */
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Controls.Cells;
using Xamarin.Forms;
using Syrovio.LUXeye.Core.Resources;


namespace Syrovio.LUXeye.Core.Views
{
    public partial class ManageConfigurationsView : BaseView
    {
        public ManageConfigurationsView()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
