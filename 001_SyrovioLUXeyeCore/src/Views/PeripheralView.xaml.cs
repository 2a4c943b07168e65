/*
 * Code-behind for a XAML view built on BaseView, whose markup is compiled ahead of time and loaded
 * in the constructor.
 */
using Syrovio.LUXeye.Core.Converters;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.LUXeye.Core.Resources;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Syrovio.LUXeye.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PeripheralView : BaseView
	{
		public PeripheralView()
		{
			// Builds the elements declared in the XAML, so named elements stay null until this
			// runs.
			InitializeComponent();
		}
	}
}
