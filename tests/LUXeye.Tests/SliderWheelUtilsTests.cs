using Syrovio.LUXeye.Core.Utils;
using Xunit;

namespace LUXeye.Tests
{
    public class SliderWheelUtilsTests
    {
        // The wheel's ring starts at 196 degrees with the lowest value and runs 329 degrees
        // clockwise to the highest; a touch in the gap between its ends counts for the nearer end.
        [Theory]
        [InlineData(196, 0)]
        [InlineData(165, 100)]
        [InlineData(170, 100)]
        [InlineData(190, 0)]
        public void TouchAngleGivesTheValueOfTheRing(int angle, int value)
        {
            Assert.Equal(value, SliderWheelUtils.SliderAngleToValue(angle, 196, 329, 0, 100, true));
        }

        [Fact]
        public void RingEndsShowTheLowestAndHighestValue()
        {
            Assert.Equal(196, SliderWheelUtils.ValueToSliderAngle(0, 196, 329, 0, 100, true));
            Assert.Equal(165, SliderWheelUtils.ValueToSliderAngle(100, 196, 329, 0, 100, true));
        }
    }
}
