/*
 * View that reuses the base connection status indicator but drives its working progress from the
 * bound IsScanning value.
 */
using Syrovio.LUXeye.Core;
using Syrovio.LUXeye.Core.Controls;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class AvailableDevicesListView : BaseView
	{
		public AvailableDevicesListView()
		{
			InitializeComponent();
		}

		protected override ConnectionStatusIndicator CreateConnectionStatusIndicator()
		{
			var csi = base.CreateConnectionStatusIndicator();

			// The string path is resolved against the indicator's binding context, so IsScanning
			// changes update the progress display.
			csi.SetBinding(ConnectionStatusIndicator.WorkingProgressProperty, "IsScanning");

			return csi;
		}
	}
}
