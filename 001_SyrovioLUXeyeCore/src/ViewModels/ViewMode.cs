namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    /// Whether a view shows existing data or is used to create new items.
    /// </summary>
    public enum ViewMode
    {
        /// <summary>
        /// In this mode, the view will have to show in useful way.
        /// </summary>
        Default,
        /// <summary>
        /// In this mode, the view will have to be used for create stuff.
        /// </summary>
        Create,
    }
}
