/*
 * Checks the language screen on boot, and that StartRun leaves the game running at normal speed at
 * wave 0.
 */
using UnityEngine;
using Xunit;

namespace DefenseMap.Tests
{
    public class StartTest : GameTest
    {
        [Fact]
        public void BootShowsTheLanguageScreenAndARunStartsAfterTheChoices()
        {
            Assert.Contains("SELECT LANGUAGE", Screen);
            foreach (string card in new[] { "SIMPLIFIED", "TRADITIONAL", "JAPANESE", "KOREAN", "ENGLISH" }) Assert.Contains(card, Screen);
            Assert.NotNull(Camera.main);
            Assert.True(Game.Home && Game.Waves && Game.Hud);
            StartRun();
            Assert.True(Game.Started);
            Assert.Equal(1, Time.timeScale);
            // Either 30.0 or 29.x seconds is accepted, since a frame may already have counted
            // down.
            Assert.Matches("N1　　第 0 波　　剩余怪物 0　　下一波 (30\\.0|29\\.\\d)秒", Screen);
        }
    }
}
