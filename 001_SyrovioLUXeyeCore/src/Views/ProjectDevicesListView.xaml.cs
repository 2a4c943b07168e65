/*
 * Code-behind for a Xamarin.Forms view built on BaseView; its layout comes from XAML.
 */
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Controls.Cells;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class ProjectDevicesListView : BaseView
	{
		public ProjectDevicesListView()
		{
			// Builds the XAML elements; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
