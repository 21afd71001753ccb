/*
 * Checks that sound clips are built at runtime and played, and that effect objects remove
 * themselves. Cleanup is proven by Transform counts and by Unity's bool conversion of
 * UnityEngine.Object, which turns false once an object is destroyed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace DefenseMap.Tests
{
    /// <summary>Jobs 19 and 20: synthesized sound and self-removing visual effects.</summary>
    public class SoundAndVisualTests : GameTest
    {
        [Fact]
        public void CuesAndTheWaveHornAreSynthesizedAndPlayed()
        {
            StartRun();
            EnterFirstRoom();
            Assert.Contains(Engine.PlayedClips, c => c.name == "Runtime portal");
            Assert.Contains(Engine.PlayedClips, c => c.name == "Runtime hit");
            // Thirty seconds is the countdown to the first wave that StartTest shows.
            Wait(30);
            var horn = Engine.PlayedClips.Single(c => c.name == "Wave horn");
            Wait(3.3f);
            // About 3.3 seconds after it plays, the horn clip has been destroyed.
            Assert.False(horn);
        }

        [Fact]
        public void StrikeSkillAndDeathEffectsRemoveThemselves()
        {
            StartRun();
            Click("回血波");
            Wait(1);
            // The baseline is taken after the heal skill's effects have had a second to clear.
            int before = Object.FindObjectsOfType<Transform>().Length;
            var enemy = Game.SpawnEnemy(GameData.Training(0, 1, 1), -1, (Vector2)Hero.transform.position + Vector2.right * 60);
            Press(KeyCode.Alpha1);
            enemy.TakeDamage(1e9f);
            var burst = RuntimeVisuals.Burst(GameData.Base, Color.white, 40);
            Engine.Frame();
            Assert.True(Object.FindObjectsOfType<Transform>().Length > before + 20);
            Wait(12);
            Assert.False(burst);
            // After twelve seconds, the strike, skill, death and burst objects are all gone.
            Assert.Equal(before, Object.FindObjectsOfType<Transform>().Length);
        }
    }
}
