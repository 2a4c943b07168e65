/*
 * Android view presenter built on the shared master-detail presenter. After each page is shown, it
 * updates tab gesture tracking. For the available-devices and device-search pages, it also calls
 * PromptBleStart on MainActivity.
 */
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Droid.Services;
using Syrovio.LUXeye.Core.Views;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Droid.ViewPresenter
{
	public class SyrovioAndroidMvxFromsViewPresenter : Core.ViewPresenter.MasterDetailViewPresenter, MvvmCross.Droid.Views.IMvxAndroidViewPresenter
	{
		protected override void OnPagePresented(Page page)
		{
			Mvx.Resolve<TabGestureService>().UpdateCurrentTabView(page);
				   
            if (page is AvailableDevicesListView || page is SearchingDeviceView)
			{
				Mvx.Resolve<MainActivity>().PromptBleStart();
			}
	    }
	}
}
