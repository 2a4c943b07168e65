/*
 * Code-behind that builds a BaseView page from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class ErrorsFilterListView : BaseView {
		public ErrorsFilterListView () {
			InitializeComponent ();
		}
	}
}
