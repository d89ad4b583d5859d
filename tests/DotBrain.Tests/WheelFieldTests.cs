/*
 * Tests `WheelField`'s middle point and its range check in degrees, including a field that wraps
 * past zero.
 */
using Xunit;

public class WheelFieldTests
{
    [Fact]
    public void FieldHoldsItsStartButNotItsEndAlsoWhenItWrapsPastZero()
    {
        WheelField plain = new WheelField(WheelFieldType.COINS_BOOST, 0, 2, 228, 254);
        // The middle is (228 + 254) / 2 = 241. The start is inside the field and the end is not.
        Assert.Equal(241f, plain.getMiddlePoint());
        Assert.True(plain.pointBetween(228));
        Assert.False(plain.pointBetween(254));

        WheelField wrapping = new WheelField(WheelFieldType.COINS, 500, 0, 357, 22);
        // Wrapping from 357 to 22 spans 25 degrees, and its middle is 9.5.
        Assert.Equal(9.5f, wrapping.getMiddlePoint());
        Assert.True(wrapping.pointBetween(358));
        Assert.True(wrapping.pointBetween(10));
        Assert.False(wrapping.pointBetween(30));
    }
}
