namespace Syrovio.LUXeye.Core.Utils
{
    /// <summary>
    /// The area where the touch occures.
    /// </summary>
    public enum Area
    {
        /// <summary>
        /// If the move operation started on the slider area.
        /// </summary>
        SliderArea,
        /// <summary>
        /// If the move operation started on the slider button area.
        /// </summary>
        ButtonArea,
        /// <summary>
        /// If the move operation no known area.
        /// </summary>
        NoKnownArea
    }
}
