/*
 * Code-behind for a troubleshooting step view built on BaseStepView, with its layout compiled from
 * XAML.
 */
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views.Troubleshooting.NoDaliDetected
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckWiringStepView : BaseStepView
	{
		public CheckWiringStepView ()
		{
			// Builds the XAML-declared layout; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
