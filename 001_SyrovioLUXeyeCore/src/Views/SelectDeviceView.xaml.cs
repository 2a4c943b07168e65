/*
 * Code-behind for a XAML page derived from BaseView; its constructor only loads the markup.
 */
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class SelectDeviceView : BaseView
    {
        public SelectDeviceView()
        {
            // Named XAML elements stay null until this call builds them.
            this.InitializeComponent();
        }
    }
}
