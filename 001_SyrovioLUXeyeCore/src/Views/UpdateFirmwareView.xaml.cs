/*
 * Code-behind for a BaseView page; its constructor only builds the XAML layout.
 */
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class UpdateFirmwareView : BaseView
	{
		public UpdateFirmwareView ()
		{
            // Must run before any XAML-named element is used.
            InitializeComponent ();
        }
	}
}
