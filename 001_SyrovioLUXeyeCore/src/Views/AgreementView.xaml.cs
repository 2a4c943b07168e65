/*
 * Code-behind for a BaseView-derived page whose constructor loads its paired XAML markup.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
    public partial class AgreementView : BaseView
    {
        public AgreementView()
        {
            InitializeComponent();
        }
    }
}
