/*
 * Code-behind view deriving from BaseView; its constructor only loads the XAML-defined layout.
 */
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class SettingsView : BaseView
	{
		public SettingsView()
		{
			InitializeComponent();
		}
	}
}
