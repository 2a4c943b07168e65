/*
 * Four slider wheel variants; OnOffSlider is zero and therefore the default.
 */
namespace Syrovio.LUXeye.Core.Controls.SliderWheel
{
    public enum SliderWheelType
    {
        OnOffSlider, Slider, OnOff, SaveSlider 
    }
}
