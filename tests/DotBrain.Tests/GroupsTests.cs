/*
 * Tests HeroGroup and ChestGroup directly, without booting the game. Boards are given as a
 * comma-separated list, which drops duplicates but keeps the order of first appearance. A group
 * stays Locked until its solved count reaches its board count, and then becomes Passed.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GroupsTests
{
    [Fact]
    public void HeroGroupKeepsEachBoardOnceAndIsPassedOnlyWhenAllAreSolved()
    {
        HeroGroup hero = new HeroGroup();
        hero.addBoards("a1,b2,a1,c3");
        Assert.Equal(new[] { "a1", "b2", "c3" }, hero.getBoards());
        Assert.Equal(HeroState.Locked, hero.getHeroState());

        hero.setSolvedQuantity(2);
        Assert.False(hero.isAllBoardsPassed());
        // Solving 2 of the 3 boards still leaves the hero Locked.
        Assert.Equal(HeroState.Locked, hero.getHeroState());

        hero.setSolvedQuantity(3);
        Assert.True(hero.isAllBoardsPassed());
        Assert.Equal(HeroState.Passed, hero.getHeroState());
    }

    [Fact]
    public void ChestGroupKeepsEachBoardOnceAndIsPassedOnlyWhenAllAreSolved()
    {
        ChestGroup chest = new ChestGroup();
        chest.addBoards("x,y,x");
        Assert.Equal(2, chest.getBoardsQuantity());

        chest.setSolvedQuantity(1);
        Assert.Equal(HeroState.Locked, chest.getChestState());
        chest.setSolvedQuantity(2);
        Assert.Equal(HeroState.Passed, chest.getChestState());
    }
}
