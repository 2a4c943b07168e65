/*
 * Code-behind for a XAML view derived from BaseView, with its markup compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.LUXeye.Core.Controls;

namespace Syrovio.LUXeye.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeripheralsView : BaseView
	{
		public PeripheralsView ()
		{
			// Builds the controls from the XAML, so named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
