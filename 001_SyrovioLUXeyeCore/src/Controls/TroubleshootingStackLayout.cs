/*
 * Stack of step views bound to a list that keeps one step open: setting CurrentItem opens the
 * child at that item's position and closes the rest, and each batch of added items makes its last
 * item current. It relies on Children lining up one-to-one with ItemsSource positions.
 */
using System.Collections;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class TroubleshootingStackLayout : BindableStackLayout
    {
        private readonly View _dummyView = new ContentView();

        public TroubleshootingStackLayout()
        {
            Padding = new Thickness(5);
        }

        public static readonly BindableProperty CurrentItemProperty =
            BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(TroubleshootingStackLayout), null, BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => { ((TroubleshootingStackLayout) bindable).UpdateCurrentItem(); });

        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        private void UpdateCurrentItem()
        {
            // CurrentItem must be present in ItemsSource, because its index is used directly into
            // Children. Example: items A, B, C with B current give index 1, closing child 0,
            // opening child 1 and closing child 2.
            var index = ItemsSource.IndexOf(CurrentItem);
            for (var i = 0; i < index; i++)
            {
                var itemView = Children[i] as BaseStepView;
                if (itemView != null)
                    itemView.State = StepState.Closed;
            }

            var currentItemView = Children[index] as BaseStepView;
            if (currentItemView != null)
                currentItemView.State = StepState.Opened;

            for (var i = index + 1; i < ItemsSource.Count; i++)
            {
                var itemView = Children[i] as BaseStepView;
                if (itemView != null)
                    itemView.State = StepState.Closed;
            }
        }

        protected override void AddItems(IList items)
        {
            base.AddItems(items);

            if (items == null || items.Count < 1)
                return;

            // Setting a different item triggers UpdateCurrentItem; reassigning the same item does
            // not, since property callbacks run only on a change.
            CurrentItem = items[items.Count - 1];

            //Adding and removing a dummy view so that layout knows to expand parent for new item.
            Children.Add(_dummyView);
            Children.Remove(_dummyView);
        }
    }
}
