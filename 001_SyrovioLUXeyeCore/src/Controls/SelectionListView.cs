/*
 * List view whose taps run the tapped ListItemViewModel's click action and, when ShouldSelectOnTap
 * is set, toggle that item's own selection flag.
 */
using Syrovio.LUXeye.Core.ViewModels;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class SelectionListView : ListView
    {
        public bool ShouldSelectOnTap { get; set; }

        public SelectionListView() : this(ListViewCachingStrategy.RetainElement)
        {
        }

        public SelectionListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            ItemTapped += OnItemTapped;

            if (Device.RuntimePlatform == Device.Android)
            {
                BackgroundColor = Color.White;
            }
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as ListItemViewModel;

            if (item != null)
            {
                if (item.ClickItemAction != null)
                {
                    item.ClickItemAction?.Invoke(item);
                }

                if (ShouldSelectOnTap)
                {
                    item.SetSelected(!item.IsSelected);

                    // Only the unselected-to-selected toggle calls SelectItemAction; deselecting
                    // calls nothing.
                    if (item.IsSelected)
                    {
                        item.SelectItemAction(item);
                    }
                }
            }

            // Runs for every tap, including items that are not ListItemViewModel, so the row never
            // keeps the built-in highlight; selection is tracked by the item's IsSelected instead.
            SelectedItem = null;
        }
    }
}
