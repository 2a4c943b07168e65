/*
 * Page loader that keeps the base naming but replaces every "Page" with "View", so a name such as
 * HomePage becomes HomeView.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Forms.Presenter.Core;

namespace Syrovio.LUXeye.Core.ViewPresenter
{
    public class ViewLoader : MvxFormsPageLoader
    {
        protected override string GetPageName(MvxViewModelRequest request)
        {
            return base.GetPageName(request).Replace("Page", "View");
        }
    }
}
