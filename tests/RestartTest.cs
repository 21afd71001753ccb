/*
 * Checks that restarting from the defeat screen destroys the running game and opens a fresh one at
 * the language screen. In the fresh game the base, room and talent points are back at their
 * starting values.
 */
using UnityEngine;
using Xunit;

namespace DefenseMap.Tests
{
    public class RestartTest : GameTest
    {
        [Fact]
        public void RestartFromTheEndScreenShowsTheLanguageScreenOfAFreshGame()
        {
            StartRun();
            EnterFirstRoom();
            var first = Game;
            Game.Home.TakeDamage(Game.Home.Hp);
            Assert.Contains("基地被摧毁", Screen);
            Assert.Equal(0, Time.timeScale);
            Click("重新开始");
            // The old instance compares as false once Unity has destroyed it.
            Assert.False(first);
            Assert.False(Game.Started);
            Assert.Contains("SELECT LANGUAGE", Screen);
            Assert.DoesNotContain("基地被摧毁", Screen);
            StartRun();
            Assert.True(Game.Started);
            Assert.Equal(-1, Game.CurrentRoom);
            Assert.Equal(10000, Game.Home.Hp);
            Assert.Equal(3000, Game.TalentPoints);
        }
    }
}
