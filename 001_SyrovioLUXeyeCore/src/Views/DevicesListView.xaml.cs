/*
 * Xamarin.Forms page deriving from BaseView, whose XAML is compiled at build time; the constructor
 * only builds the XAML-defined layout.
 */
using Syrovio.LUXeye.Core.Controls.Cells;
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Controls;
using MvvmCross.Core.ViewModels;

namespace Syrovio.LUXeye.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesListView : BaseView
	{
		public DevicesListView ()
		{
			// Creates the elements declared in the XAML, so named elements are null until this
			// call has run.
			InitializeComponent ();
		}
	}
}
