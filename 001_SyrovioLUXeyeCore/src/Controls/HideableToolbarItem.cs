using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    /// <summary>
    /// Toolbar item that can be hidden through a binding; the page holding it adds or removes it
    /// from its toolbar when IsVisible changes.
    /// </summary>
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool),
            typeof(HideableToolbarItem), true, BindingMode.OneWay);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }
    }
}
