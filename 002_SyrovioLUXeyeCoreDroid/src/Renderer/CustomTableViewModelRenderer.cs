/*
 * Passes its context, list view and table view straight to the Xamarin.Forms base class and adds
 * no behaviour of its own.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Syrovio.LUXeye.Core.Droid.Renderer
{
    public class CustomTableViewModelRenderer : TableViewModelRenderer
    {
        public CustomTableViewModelRenderer(Context context, Android.Widget.ListView listView, TableView view) : base(context, listView, view)
        {
        }
    }
}
