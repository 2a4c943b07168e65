/*
 * Page code-behind whose logic only passes its binding context to its web view.
 */
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class LicencesView : BaseView
	{
		public LicencesView()
		{
			this.InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// Copied on every context change, so the web view binds against the page's current
			// object.
			this.LicencesWebView.BindingContext = this.BindingContext;
		}
	}
}
