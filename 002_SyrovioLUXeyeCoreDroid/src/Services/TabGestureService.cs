using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    /// <summary>
    /// Keeps the tabbed page on screen, so a control that needs the swipe itself (the slider
    /// wheel) can switch off swiping between its tabs while a finger is on it.
    /// </summary>
    public class TabGestureService
    {
        private TabbedPage _currentTabbedPage;

        /// <summary>
        /// A page that is not tabbed leaves nothing to switch.
        /// </summary>
        public void UpdateCurrentTabView(Page page)
        {
            _currentTabbedPage = page as TabbedPage;
        }

        public void SetGestureEnabled(bool isEnabled)
        {
            _currentTabbedPage?.On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(isEnabled);
        }
    }
}
