/*
 * Registers a TableView renderer that differs from the stock one only in building its rows through
 * CustomTableViewModelRenderer, which currently adds no behaviour.
 */
using Syrovio.LUXeye.Core.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly:ExportRenderer(typeof(TableView), typeof(TableViewControlRenderer))]
namespace Syrovio.LUXeye.Core.Droid.Renderer
{
    public class TableViewControlRenderer : TableViewRenderer
    {
        protected override TableViewModelRenderer GetModelRenderer(Android.Widget.ListView listView, TableView view) {
            return new CustomTableViewModelRenderer(Context, listView, view);
        }
    }
}
