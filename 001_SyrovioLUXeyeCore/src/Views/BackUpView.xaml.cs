/*
 * Code-behind for a Xamarin.Forms page derived from BaseView that only loads its XAML layout on
 * construction.
 */
namespace Syrovio.LUXeye.Core.Views
{
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;
    using MvvmCross.Localization;
    using Xamarin.Forms;

    using global::Syrovio.LUXeye.Core.Resources;
    using global::Syrovio.LUXeye.Core.Controls;
    using global::Syrovio.LUXeye.Core.Controls.Cells;

    public partial class BackUpView : BaseView
    {
        public BackUpView()
        {
            // Without this call the controls declared in XAML are never created.
            this.InitializeComponent();
        }
    }
}
