/*
 * Code-behind for a language page; it only loads its XAML layout through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.LUXeye.Core.Controls;
using Syrovio.LUXeye.Core.Controls.Cells;

using Syrovio.LUXeye.Core;

namespace Syrovio.LUXeye.Core.Views
{
	public partial class LanguageView : BaseView
	{
        public LanguageView ()
		{
            InitializeComponent ();
		}

	}
}
