using Xunit;

public class WheelFieldTests
{
    [Fact]
    public void FieldThatWrapsPastZeroHasItsMiddleAndHoldsAnglesOnBothSides()
    {
        WheelField field = new WheelField(WheelFieldType.COINS, 500, 0, 357, 22);
        Assert.Equal(9.5f, field.getMiddlePoint());
        Assert.True(field.pointBetween(358));
        Assert.True(field.pointBetween(10));
        Assert.False(field.pointBetween(30));
    }

    [Fact]
    public void PlainFieldHoldsItsStartButNotItsEnd()
    {
        WheelField field = new WheelField(WheelFieldType.COINS_BOOST, 0, 2, 228, 254);
        Assert.Equal(241f, field.getMiddlePoint());
        Assert.True(field.pointBetween(228));
        Assert.False(field.pointBetween(254));
    }
}
