/*
 * ListView subclass that adds no behaviour; its constructor only runs the base setup.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class ExpandableListView : ListView
    {
        public ExpandableListView()
        {
        }
    }
}
