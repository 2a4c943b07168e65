/*
 * Code-behind for a BaseView subclass whose layout is defined in XAML that is compiled at build
 * time.
 */
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Resources;

namespace Syrovio.LUXeye.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationInfoView : BaseView
    	{
			public NotificationInfoView()
			{
				// Loads the paired XAML, creating its declared elements before anything else in
				// the constructor uses them.
				InitializeComponent();
			}
		}
}
