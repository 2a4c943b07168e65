/*
 * Partial view class whose constructor only loads its XAML-defined components.
 */
namespace Syrovio.LUXeye.Core.Views
{
    public partial class NetworkView : BaseView
    {
        public NetworkView()
        {
            InitializeComponent();
        }
    }
}
