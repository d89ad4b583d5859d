using System.Collections.Generic;
using Xunit;

public class ES2Tests : GameTest
{
    [Fact]
    public void SavingOneTagKeepsTheOthersAndExistsTellsMissingTagsApart()
    {
        Assert.False(ES2.Exists("game.es"));
        ES2.Save<int>(5, "game.es?tag=coins");
        ES2.Save<string>(new HashSet<string> { "a", "b" }, "game.es?tag=skins");
        ES2.Save<int>(6, "game.es?tag=coins");

        Assert.True(ES2.Exists("game.es"));
        Assert.True(ES2.Exists("game.es?tag=skins"));
        Assert.False(ES2.Exists("game.es?tag=spins"));
        Assert.Equal(6, ES2.Load<int>("game.es?tag=coins"));
        Assert.Equal(new HashSet<string> { "a", "b" }, ES2.LoadHashSet<string>("game.es?tag=skins"));
    }
}
