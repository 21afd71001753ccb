/*
 * Drives the start menus with the clicks and keys a player uses, then checks the visible texts,
 * the saved PlayerPrefs file and the game's state. Each case starts from the base class's fresh
 * launch. Saved settings are written to PlayerPrefs first and read back through a relaunch.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace DefenseMap.Tests
{
    /// <summary>Jobs 2 to 6: language, difficulty, class, talents and the guide.</summary>
    public class MenuTests : GameTest
    {
        [Fact]
        public void ALanguageCardTranslatesTheTextsAndIsSavedForTheNextStart()
        {
            Click("TRADITIONAL");
            Assert.Contains("選擇防守難度", Screen);
            Assert.Contains("通往：火龍副本", Screen);
            // Reading the prefs file from disk shows that the choice is written out at once,
            // before any relaunch.
            Assert.Contains("\"DefenseMap.Language\":4", File.ReadAllText(prefsPath));
            Launch();
            // After the relaunch the saved card carries a filled dot and the saved label, and the
            // other cards an empty dot.
            Assert.Contains("TRADITIONAL\n● SAVED", Screen);
            Assert.Contains("SIMPLIFIED\n○", Screen);
            Click("ENGLISH");
            // With no saved growth, the per-level gains are the plain 100, 10 and 3.
            Assert.Contains("Permanent Growth　HP +100 per level　　attack +10 per level　　defense +3 per level　　Available Talent Points", Screen);
        }

        [Fact]
        public void TheSettingsPanelPausesAndSwitchesTheLanguageDuringPlay()
        {
            StartRun();
            // Escape opens the settings panel and pauses the game. Its language buttons translate
            // the HUD while the panel stays open.
            Press(KeyCode.Escape);
            Assert.Equal(0, Time.timeScale);
            Click("English");
            Assert.Contains("Main Base", Screen);
            Assert.Contains("Wave 0", Screen);
            Click("Close · Esc");
            Assert.Equal(1, Time.timeScale);
            Click("Settings · Esc");
            Click("简体中文");
            // Escape closes the panel just as its close button does, and both ways restore the
            // time scale.
            Press(KeyCode.Escape);
            Assert.Contains("第 0 波", Screen);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void TheDifficultyScreenShowsTheSavedGrowthAndTheClassScreenTheChoice()
        {
            // With saved hp, attack and defense of 2 each, the shown gains become 100+2, 10+2 and
            // 3+2 per level. The save only counts after the relaunch below.
            PlayerPrefs.SetString("DefenseMap.Growth", "{\"hp\":2,\"attack\":2,\"defense\":2,\"clears\":1,\"talentPoints\":3100,\"talentPointBase\":3000}");
            PlayerPrefs.Save();
            Launch();
            Click("简体中文");
            Assert.Contains("生命 +102 /级　　攻击 +12 /级　　防御 +5 /级　　可用天赋点 3100", Screen);
            Click("强化入侵");
            Assert.Contains("当前难度　N2", Screen);
            Click("返回难度选择");
            Assert.Contains("选择防守难度", Screen);
            Click("深渊灾变");
            Assert.Contains("当前难度　N3", Screen);
            Assert.Equal(3, Game.Difficulty);
        }

        [Fact]
        public void AClassPickPlacesItsHeroAndAnotherPickRefundsTheTalents()
        {
            Click("简体中文");
            Click("标准防守");
            Click("弓箭手");
            Assert.Equal(HeroClass.Archer, Hero.Class);
            Assert.Equal((700, 1200, 120, 80, 130), (Hero.MaxHp, Hero.MaxMp, Hero.Attack, Hero.Defense, Hero.Speed));
            Assert.True(Vector2.Distance(Hero.transform.position, GameData.Base) < 200);
            // The hero stands near the base as soon as a class is picked, but time stays paused
            // until the talents are confirmed.
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("开局天赋树", Screen);
            Click("攻击力 +10");
            Assert.Equal(2997, Game.TalentPoints);
            Click("返回选择职业");
            Assert.Contains("选择守卫者", Screen);
            // Another pick refunds the 3 points spent and clears the learned talents. It replaces
            // the hero instead of adding a second one.
            Click("法师");
            Assert.Equal(HeroClass.Mage, Hero.Class);
            Assert.Equal(3000, Game.TalentPoints);
            Assert.Empty(Game.LearnedTalents);
            Assert.Single(Object.FindObjectsOfType<HeroController>());
        }

        [Fact]
        public void LearningTalentsSpendsPointsUnlocksTiersAndChangesStats()
        {
            Click("简体中文");
            Click("标准防守");
            Click("剑士");
            Click("攻击力 +10");
            Assert.Equal(110, Hero.Attack);
            Assert.Contains("3点\n已学习", Screen);
            Assert.Contains("100点\n未解锁\n攻击时3%获得3%攻击力", Screen);
            foreach (string talent in new[] { "攻击力 +15", "攻击力 +20", "攻击力 +1%", "攻击力 +1.5%" }) Click(talent);
            // The five talents cost 58 points in all, and learning them opens the 100-point tier
            // that was shown locked before.
            Assert.Equal(3000 - 58, Game.TalentPoints);
            Assert.Contains("100点\n点击学习\n攻击时3%获得3%攻击力", Screen);
            Click("攻击时3%获得3%攻击力");
            Assert.Contains("a10", Game.LearnedTalents);
            Click("确定天赋并开始游戏");
            Assert.True(Game.Started);
            Assert.Equal(1, Time.timeScale);
            // V opens the talent tree mid-run and pauses the game. A second V closes it and
            // resumes.
            Press(KeyCode.V);
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("天赋树", Screen);
            Press(KeyCode.V);
            Assert.Equal(1, Time.timeScale);
            Assert.DoesNotContain("剩余天赋点", Screen);
        }

        [Fact]
        public void TheGuideTurnsPagesFollowsTheFirstRoomAndHidesUnderOverlays()
        {
            StartRun();
            Engine.Frame();
            Assert.Contains("1 / 8　先去练功房提升实力", Screen);
            EnterFirstRoom();
            // Entering the first room turns the guide to page 2 by itself.
            Assert.Contains("2 / 8　购买装备，强化战力", Screen);
            Click("下一步");
            Assert.Contains("3 / 8", Screen);
            Click("上一步");
            Assert.Contains("2 / 8", Screen);
            // The overlay that B opens hides the guide. After it closes, collapsing the guide
            // hides it as well.
            Press(KeyCode.B);
            Assert.DoesNotContain("2 / 8", Screen);
            Press(KeyCode.B);
            Click("收起");
            Assert.DoesNotContain("2 / 8", Screen);
            Click("玩法指引");
            // The reopened guide is back at page 2, so six next clicks reach page 8.
            for (int page = 3; page <= 8; page++) Click("下一步");
            Assert.Contains("8 / 8", Screen);
            Click("完成");
            Assert.Contains("玩法指引", Screen);
            Assert.DoesNotContain("8 / 8", Screen);
        }

        [Fact]
        public void OnlyTheFirstDifficultyHasTheGuide()
        {
            StartRun("强化入侵");
            Assert.Null(Game.Hud.GetComponent<GameplayGuide>());
            Assert.DoesNotContain("玩法指引", Screen);
        }
    }
}
