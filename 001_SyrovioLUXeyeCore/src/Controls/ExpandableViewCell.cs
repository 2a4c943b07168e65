using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    /// <summary>
    /// View cell that switches between NormalHeight and ExpandedHeight when IsExpanded changes.
    /// Without the heights set, the list measures the content (uneven rows) and the cell only asks
    /// it to measure again.
    /// </summary>
    public class ExpandableViewCell : ViewCell
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create("IsExpanded", typeof(bool),
            typeof(ExpandableViewCell), false, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) => ((ExpandableViewCell)bindable).UpdateHeight());

        public static readonly BindableProperty ExpandedHeightProperty = BindableProperty.Create("ExpandedHeight", typeof(double),
            typeof(ExpandableViewCell), -1d, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) => ((ExpandableViewCell)bindable).UpdateHeight());

        public static readonly BindableProperty NormalHeightProperty = BindableProperty.Create("NormalHeight", typeof(double),
            typeof(ExpandableViewCell), -1d, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) => ((ExpandableViewCell)bindable).UpdateHeight());

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public double ExpandedHeight
        {
            get { return (double)GetValue(ExpandedHeightProperty); }
            set { SetValue(ExpandedHeightProperty, value); }
        }

        public double NormalHeight
        {
            get { return (double)GetValue(NormalHeightProperty); }
            set { SetValue(NormalHeightProperty, value); }
        }

        private void UpdateHeight()
        {
            var height = IsExpanded ? ExpandedHeight : NormalHeight;
            if (height > 0)
            {
                Height = height;
            }

            // Only a cell shown in a list can be resized; before that the list reads Height itself.
            if (Parent != null)
            {
                ForceUpdateSize();
            }
        }
    }
}
