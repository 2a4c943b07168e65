/*
 * Code-behind for a Xamarin.Forms view deriving from BaseView, with its layout built from XAML.
 */
using Xamarin.Forms;

using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Controls.Cells;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class StorageView : BaseView
    {
        public StorageView()
        {
            // Loads the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
