/*
 * Code-behind for a Xamarin.Forms content view whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;
using MvvmCross.Core.ViewModels;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class ConfigurationBaseView : ContentView
    {
		
        public ConfigurationBaseView()
        {
			// Builds the controls declared in the paired XAML file; named elements are unset
			// before this.
			InitializeComponent();
        }
    }
}
