/*
 * Boots the game once and walks every board of heroes 1 to 20 and chests 1 to 4 through
 * LevelManager. For each board it checks a 16-cell definition, a Solves file whose count matches
 * SolvesQuantity, and a first solution whose length equals AllowedMoves. checkBoards returns how
 * many boards it checked, so the total can be compared with 250.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class LevelDataTests : GameTest
{
    [Fact]
    public void EveryBoardOfEveryHeroAndChestHasItsLevelAndASolutionOfItsMoves()
    {
        start("wait 1");
        LevelManager levels = LevelManager.Instance;
        int boards = 0;
        for (int id = 1; id <= 20; id++)
        {
            levels.setActualHero(levels.getHeroGroupById(id));
            boards += checkBoards(levels, levels.getHeroGroupById(id).getBoardsQuantity());
        }
        for (int id = 1; id <= 4; id++)
        {
            levels.setActualChest(levels.getChestGroupById(id));
            boards += checkBoards(levels, levels.getChestGroupById(id).getBoardsQuantity());
        }
        Assert.Equal(250, boards);
        // The startup log must include the rockFallDefs line, which the output redirect captured.
        Assert.Contains("rockFallDefs Ready size = ", printed());
    }

    static int checkBoards(LevelManager levels, int quantity)
    {
        for (int n = 1; n <= quantity; n++)
        {
            // Selecting each board number from 1 to the group's quantity must succeed before its
            // level is read.
            Assert.True(levels.setBoardFromActHeroOrChestGroup(n));
            Level level = levels.getActualLevel();
            Assert.Equal(16, level.BoardDef.Split(',').Length);
            List<Solution> solutions = JsonConvert.DeserializeObject<List<Solution>>(Resources.Load<TextAsset>("Solves/" + level.Id).text);
            Assert.Equal(level.SolvesQuantity, solutions.Count);
            Assert.Equal(level.AllowedMoves, solutions[0].solutionMoves.Count);
        }
        return quantity;
    }
}
