namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    /// Tells the presenter how to show a view model; Root is 0 and the others follow in order.
    /// </summary>
    public enum RequestType
    {
        Root = 0,
        /// <summary>
        /// Request the show as a modal.
        /// </summary>
        Modal,
        /// <summary>
        /// Request to close all modals first.
        /// </summary>
        Clean,
        /// <summary>
        /// Anywhere else, used when no if you want to leave the presentation to the presenter.
        /// </summary>
        None,
        /// <summary>
        /// This view will be the first app page
        /// </summary>
        PreAppStart,
        /// <summary>
        /// This view will be the MasterDetail Page
        /// </summary>
        MasterDetail,
    }
}
