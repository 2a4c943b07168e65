using Xamarin.Forms;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Controls;

namespace Syrovio.LUXeye.Core.Views.ConfigurationWizard
{
    /// <summary>
    /// Select ESMx type view.
    /// </summary>
    public partial class SelectEsmxTypeView : BaseView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Syrovio.LUXeye.Core.Views.ConfigurationWizard.SelectEsmxTypeView"/> class.
        /// </summary>
        public SelectEsmxTypeView()
        {
            // Loads the XAML rows, whose click commands bind to SelectLeDDeviceCommand and
            // SelectLeSDeviceCommand on the BindingContext.
            InitializeComponent();
        }
    }
}
