namespace Syrovio.LUXeye.Core.ViewPresenter
{
    /// <summary>
    /// Specifines how the view model should be behave for mutliple instances..
    /// </summary>
    public enum ViewModelPresentationType
    {
        /// <summary>
        /// Create a new instance every time.
        /// </summary>
        AllowMultipleInstances = 0,
        /// <summary>
        /// Create a new instance if the previously was a different view model if not create a new instance of the same type and push to the top.
        /// </summary>
        AllowSingleInstanceOnTop = 1
    }
}
