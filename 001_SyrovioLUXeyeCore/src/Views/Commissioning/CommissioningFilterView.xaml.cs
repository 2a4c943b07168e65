/*
 * Code-behind for a compiled XAML view that adds no logic beyond BaseView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views.Commissioning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningFilterView : BaseView
	{
		public CommissioningFilterView ()
		{
			// Builds the XAML-declared elements; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
