/*
 * Checks that GameDifficultyManager gives every block count from 0 to 499 a difficulty between 1
 * and 10, with 1 for no blocks and 10 at 60.
 */
using UnityEngine;
using Xunit;

[Collection("InProcess")]
public class HelperTests
{
    [Fact]
    public void DifficultyStaysWithinOneToTen()
    {
        GameDifficultyManager manager = new GameObject("Difficulty").AddComponent<GameDifficultyManager>();
        for (int blocks = 0; blocks < 500; blocks++)
        {
            int difficulty = manager.GetDifficultyParam(blocks);
            Assert.InRange(difficulty, 1, 10);
        }
        Assert.Equal(1, manager.GetDifficultyParam(0));
        Assert.Equal(10, manager.GetDifficultyParam(60));
    }
}
