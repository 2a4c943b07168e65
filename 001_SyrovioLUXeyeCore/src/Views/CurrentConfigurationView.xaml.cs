/*
 * Code-behind for a Xamarin.Forms view deriving from BaseView, whose constructor only builds its
 * layout from XAML.
 */
namespace Syrovio.LUXeye.Core.Views
{
	using Xamarin.Forms;
  	using Xamarin.Forms.Xaml;
	using global::Syrovio.LUXeye.Core.Resources;
	using global::Syrovio.LUXeye.Core.ViewModels;

	public partial class CurrentConfigurationView : BaseView
  	{		
		public CurrentConfigurationView()
		{
			// Creates the elements declared in the paired XAML; without this call the view has no
			// content.
			this.InitializeComponent();
		}
  	}    
}
