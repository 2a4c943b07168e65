namespace Syrovio.LUXeye.Core.Controls.SliderWheel
{
    /// <summary>
    /// Some usefull static constants that are used around the control
    /// </summary>
    public static class SliderWheelConsts
    {
        /// <summary>
        /// Upper bound of slider wheel's values.
        /// </summary>
        public const int MaxValue = 100;

        /// <summary>
        /// Lower bound of slider wheel's values.
        /// </summary>
        public const int MinValue = 0;

        /// <summary>
        /// The angle in which the slider wheel's arc would start.
        /// </summary>
        public const int StartAngle = 196;

        /// <summary>
        /// The size of arc angle that the slider wheel's arc would make.
        /// </summary>
        public const int SliderAngle = 329;

        /// <summary>
        /// flag to indicate of the slider steps are clockwise
        /// </summary>
        public const bool Clockwise = true;

        /// <summary>
        /// The maximum value to allow to change in a single batch in case that changes are
        /// received from bluetooth device.
        /// </summary>
        public const int MaxValueChangeAllowed = 60;
    }
}
