/*
 * Code-behind for a XAML page derived from BaseTabbedView; its constructor only loads the markup.
 */
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.LUXeye.Core.Views;

using static Syrovio.LUXeye.Core.Styles;
using Xamarin.Forms.Internals;
namespace Syrovio.LUXeye.Core.Debug_Folder
{
    public partial class BleStatsView : BaseTabbedView
    {
        
        public BleStatsView()
        {
            // Builds the controls declared in the paired XAML, so they exist before any later use.
            InitializeComponent();
        }
    }
}
