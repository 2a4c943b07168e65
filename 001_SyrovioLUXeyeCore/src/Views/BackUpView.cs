namespace Syrovio.LUXeye.Core.Views
{
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;
    using MvvmCross.Localization;
    using Xamarin.Forms;

    using Syrovio.LUXeye.Core.Resources;
    using Syrovio.LUXeye.Core.Interfaces;
    using Syrovio.LUXeye.Core.Controls;
    using Syrovio.LUXeye.Core.Controls.Cells;

    public partial class BackUpView : BaseView
    {
        public BackUpView()
        {
            // Builds the controls declared in BackUpView.xaml; without this call the page stays
            // empty.
            this.InitializeComponent();
        }
    }
}
