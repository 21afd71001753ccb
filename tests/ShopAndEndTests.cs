/*
 * Drives whole runs through the shared GameTest helpers and checks the pause shop, the held
 * character sheet and the end of a run. It asserts mostly on the rendered Screen text, on
 * Time.timeScale and on game state. The last test also reads the saved prefs file and then
 * relaunches, so growth from the boss kill must be written to disk before Launch runs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace DefenseMap.Tests
{
    /// <summary>Jobs 15 to 17: the shop, the character sheet, the final boss and the saved growth.</summary>
    public class ShopAndEndTests : GameTest
    {
        [Fact]
        public void TheShopPausesAndSellsBaseGearWavesAndHonor()
        {
            StartRun();
            Kill(1000, 10);
            Kill(1, 200000);
            Press(KeyCode.B);
            // Opening the shop sets timeScale to zero, and the shop title is checked as the proof
            // of the pause.
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("游戏已暂停 · 装备与荣誉商店", Screen);
            Click("升级基地");
            Assert.Equal((2, 11000), (Game.Home.Level, Game.Home.MaxHp));
            // A range is used so the test passes for any hero HP bonus from the base level that
            // falls in that window.
            Assert.InRange(Hero.MaxHp, 1010, 1100);
            Assert.Contains("基地等级 2/100", Screen);
            int attack = Hero.Attack;
            Click("新手武器");
            Assert.Equal(attack + 100, Hero.Attack);
            // This makes eleven clicks in all, yet the total gain is only +200 and the label stops
            // at +10/10.
            for (int level = 1; level <= 10; level++) Click("新手武器");
            Assert.Contains("新手武器  +10/10", Screen);
            Assert.Equal(attack + 200, Hero.Attack);
            int gold = Game.Gold;
            Click("新手武器");
            // A click at the cap must cost no gold.
            Assert.Equal(gold, Game.Gold);
            Assert.Contains("新手武器  +10/10", Screen);
            // Forcing a wave moves play from wave 0 to 1, and the button is then blocked until
            // that wave is cleared.
            Click("立刻开怪");
            Assert.Equal(1, Game.Waves.CurrentWave);
            Assert.Contains("本波清完后可再次使用", Screen);
            // Honor skill 1 is already set, so this click must not replace it.
            Click("爆炸锅");
            Assert.Equal(1, Game.HonorSkill);
            Assert.Contains("已选择其他荣誉技能", Screen);
            Click("关闭 B");
            Assert.Equal(1, Time.timeScale);
            Assert.DoesNotContain("装备与荣誉商店", Screen);
        }

        [Fact]
        public void HoldingCShowsTheCharacterSheet()
        {
            StartRun();
            Hero.GainExperience(100);
            // The key is held and not pressed: the sheet shows only while the key is down and is
            // gone one frame after KeyUp.
            Engine.KeyDown(KeyCode.C);
            Engine.Frame();
            Assert.Contains("角色档案", Screen);
            // 100 experience takes the hero from level 1 to level 2.
            Assert.Contains("等级 2 / 400　转生 0", Screen);
            Assert.Contains("攻击力\n110", Screen);
            Assert.Contains("其中永久加成", Screen);
            Engine.KeyUp(KeyCode.C);
            Engine.Frame();
            Assert.DoesNotContain("角色档案", Screen);
        }

        [Fact]
        public void KillingTheFinalBossSavesTheGrowthThatTheNextStartShows()
        {
            StartRun();
            Kill(1, 200000);
            // Each of the ten waves is forced, given 3.5 seconds to spawn, and then cleared by
            // killing every enemy with Room < 0, so that wave 11 holds just the boss.
            for (int wave = 1; wave <= 10; wave++)
            {
                Assert.True(Game.Waves.ForceWave(), "wave " + wave);
                Wait(3.5f);
                foreach (var enemy in EnemyController.Active.Where(e => e.Room < 0).ToList()) enemy.TakeDamage(1e9f);
                Wait(.1f);
            }
            var boss = EnemyController.Active.Single(e => e.Room < 0);
            Assert.Equal((11, EnemyKind.AbyssLord), (Game.Waves.CurrentWave, boss.Stats.kind));
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.loop && s.clip.name == "World Boss Battle BGM");
            boss.TakeDamage(1e9f);
            Wait(.1f);
            Assert.Contains("防守成功\n永久升级成长每项 +1\n永久天赋点 +50", Screen);
            Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.loop);
            Assert.Contains("\"hp\":1,\"attack\":1,\"defense\":1,\"clears\":1,\"talentPoints\":3050", File.ReadAllText(prefsPath).Replace("\\u0022", "\""));
            Launch();
            Click("简体中文");
            // After the relaunch, the per-level rates and the talent points reflect the saved +1
            // growth.
            Assert.Contains("生命 +101 /级　　攻击 +11 /级　　防御 +4 /级　　可用天赋点 3050", Screen);
        }
    }
}
