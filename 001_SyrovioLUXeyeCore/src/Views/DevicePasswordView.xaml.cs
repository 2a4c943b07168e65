/*
 * Code-behind for a XAML page derived from BaseView; its constructor just loads the page's markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.LUXeye.Core.Controls.Cells;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Views;
using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Converters;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class DevicePasswordView : BaseView
	{
		public DevicePasswordView ()
		{
			// Builds the elements declared in the XAML, so named controls stay null until this
			// call runs.
			InitializeComponent ();
		}
	}
}
