using Splat;

namespace Syrovio.LUXeye.Core.Controls.SliderWheel
{
    /// <summary>
    /// Holds the images a slider wheel draws; any of them may be left null, since nothing here sets
    /// them.
    /// </summary>
    public class SliderWheelSkin
    {
        /// <summary>
        /// Background image of slider wheel's wheel
        /// </summary>
        public IBitmap WheelBkImage {get; set;}

        /// <summary>
        /// Image of slider wheel's middle button in unchecked state
        /// </summary>
        public IBitmap MiddleButtonUncheckedImage { get; set; }

        /// <summary>
        /// Image of slider wheel's middle button in checked state
        /// </summary>
        public IBitmap MiddleButtonCheckedImage { get; set; }

        /// <summary>
        /// Image of slider wheel's middle button in pressed state
        /// </summary>
        public IBitmap MiddleButtonPressedImage { get; set; }

        /// <summary>
        /// Image of slider wheel's status icon (the ball)
        /// </summary>
        public IBitmap StatusBallImage { get; set; }

        /// <summary>
        /// Image of slider wheel's slider background
        /// </summary>
        public IBitmap SliderBkImage { get; set; }
    }
}
