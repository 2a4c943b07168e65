using Syrovio.LUXeye.Core.Resources;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Controls.Cells;
using Xamarin.Forms;
using Syrovio.LUXeye.Core.Controls;

namespace Syrovio.LUXeye.Core.Views
{ 
	/// <summary>
	/// This view contains an overview of the parameters which are used for generation of the report
	/// </summary>
	public partial class CommissioningsReportView : BaseView
	{
		public CommissioningsReportView ()
		{
			// Builds the XAML layout; its password switches show only while device info is
			// included.
			InitializeComponent ();
		}
	}
}
