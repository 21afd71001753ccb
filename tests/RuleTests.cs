/*
 * Checks the rules under the menus and play: stat sums, gear totals and purchases, base and honor
 * buys, talent gates and budget, wave makeup, skill limits, damage through defense, enemy strikes,
 * effects and translation. Static calls use hand-built data. The rest starts a run and spawns
 * training targets in room 4.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace DefenseMap.Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests : GameTest
    {
        static TalentSpec Talent(string id) { return TalentSystem.All.Single(t => t.id == id); }
        static GearState Piece(GearType type) { return Game.Gear.Find(g => g.type == type); }
        /// <summary>
        /// Makes a training target with a million HP and the given defense at the centre of room 4.
        /// </summary>
        static EnemyController Target(int defense) { return Game.SpawnEnemy(new EnemyStats(EnemyKind.Training, 1000000, 0, 0, defense, 0, 0, 10), 4, GameData.Rooms[4].center); }

        [Fact]
        public void StatBonusesAddAndScaleKeepingTheStrongerProcAndItsAmount()
        {
            var weak = new StatBonus { attack = 1, critChance = .1f, healProcChance = 3, healProcAmount = 100 };
            var strong = new StatBonus { attack = 2, healProcChance = 5, healProcAmount = 500, mpProcChance = 3, mpProcAmount = 100 };
            var sum = weak + strong;
            // Plain stats add. Of the heal procs the higher chance wins with its own amount, 5 and
            // 500 over 3 and 100, and a proc that only one side has is kept as it is. On equal
            // chances, the left side's amount stays.
            Assert.Equal((3, .1f, 5, 500, 3, 100), (sum.attack, sum.critChance, sum.healProcChance, sum.healProcAmount, sum.mpProcChance, sum.mpProcAmount));
            var tie = weak + new StatBonus { healProcChance = 3, healProcAmount = 999 };
            Assert.Equal(100, tie.healProcAmount);
            var scaled = strong * 3;
            // Scaling multiplies stats and proc chances, 2 × 3 and 5 × 3, but leaves the proc
            // amount at 500.
            Assert.Equal((6, 15, 500), (scaled.attack, scaled.healProcChance, scaled.healProcAmount));
        }

        [Fact]
        public void GearTotalsCountOwnedPiecesByTierLevelAndEnchant()
        {
            var weapon = new GearState(GearType.Weapon) { owned = true, tier = 1, level = 4 };
            var ring = new GearState(GearType.Ring) { owned = false, level = 10 };
            // The unowned ring adds nothing despite its level 10, so all 370 attack comes from the
            // weapon.
            Assert.Equal(370, EquipmentSystem.Total(new[] { weapon, ring }).attack);
            weapon.tier = 2; weapon.enchantIndex = 0;
            var total = EquipmentSystem.Total(new[] { weapon });
            // At tier 2 with the first enchant, attack is 550 and the enchant adds 10 percent. An
            // index past the table gives no percent.
            Assert.Equal((100 + 100 + 50 + 300, .1f), (total.attack, total.attackPercent));
            weapon.enchantIndex = 99;
            Assert.Equal(0, EquipmentSystem.Total(new[] { weapon }).attackPercent);
        }

        [Fact]
        public void GearIsBoughtEnhancedAdvancedWithHeartsAndEnchantedAlone()
        {
            StartRun();
            Assert.False(Game.BuyGear(GearType.Weapon, "buy"));
            Kill(1, 2000000);
            // Enhancing needs an owned piece, and an owned piece cannot be bought again.
            Assert.False(Game.BuyGear(GearType.Weapon, "enhance"));
            Assert.True(Game.BuyGear(GearType.Weapon, "buy"));
            Assert.False(Game.BuyGear(GearType.Weapon, "buy"));
            Assert.False(Game.BuyGear(GearType.Weapon, "advance"));
            for (int i = 0; i < 10; i++) Assert.True(Game.BuyGear(GearType.Weapon, "enhance"));
            // Ten enhances fill the piece, and the eleventh is refused.
            Assert.False(Game.BuyGear(GearType.Weapon, "enhance"));
            int gold = Game.Gold;
            Assert.False(Game.BuyGear(GearType.Weapon, "advance"));
            // Advancing without a fire heart fails and charges nothing.
            Assert.Equal(gold, Game.Gold);
            Game.EnterRoom(5);
            Enemies(5).Single().TakeDamage(1e9f);
            gold = Game.Gold;
            Assert.True(Game.BuyGear(GearType.Weapon, "advance"));
            // With the dragon's heart, advancing spends the heart and 1000 gold and resets the
            // level to 0 at tier 1. The next enhance costs another 1000.
            Assert.Equal((1, 0, 0, gold - 1000), (Piece(GearType.Weapon).tier, Piece(GearType.Weapon).level, Game.FireHearts, Game.Gold));
            Assert.True(Game.BuyGear(GearType.Weapon, "enhance"));
            Assert.Equal(gold - 2000, Game.Gold);
            // Enchanting is refused at tier 1 and allowed once the weapon is set to tier 2.
            Assert.False(Game.BuyGear(GearType.Weapon, "enchant"));
            var others = Game.Gear.Where(g => g.type != GearType.Weapon).ToList();
            for (int i = 0; i < others.Count; i++) { others[i].owned = true; others[i].tier = 2; others[i].enchantIndex = i; }
            Piece(GearType.Weapon).tier = 2;
            for (int i = 0; i < 8; i++)
            {
                Assert.True(Game.BuyGear(GearType.Weapon, "enchant"));
                // The other pieces hold enchant indices 0 to count−1, so each of the eight rolls
                // lands past them, on an enchant no other piece holds.
                Assert.InRange(Piece(GearType.Weapon).enchantIndex, others.Count, EquipmentSystem.Enchants.Length - 1);
            }
            Assert.False(Game.BuyGear(GearType.Weapon, "enhance"));
        }

        [Fact]
        public void TheBaseUpgradeStopsAtLevelHundredAndHonorBuysOneSkillAndHearts()
        {
            StartRun();
            Assert.False(Game.UpgradeBase());
            Kill(1, 200000);
            while (Game.UpgradeBase()) { }
            // Ninety-nine upgrades take the base from level 1 to 100 and from 10000 to 109000 HP,
            // at a cost of 99000 gold. The next upgrade is refused.
            Assert.Equal((100, 109000, 200000 - 99000), (Game.Home.Level, Game.Home.MaxHp, Game.Gold));
            Kill(3999);
            Assert.True(Game.BuyHonor(5));
            Assert.True(Game.BuyHonor(4));
            // Honor options 5 and 4 buy a fire heart and a water heart and use up all the honor
            // from the 4000 kills so far.
            Assert.Equal((1, 1, 0), (Game.FireHearts, Game.WaterHearts, Game.Honor));
            Assert.False(Game.BuyHonor(2));
            Kill(2000);
            Assert.True(Game.BuyHonor(2));
            Assert.False(Game.BuyHonor(3));
            // Option 2 leaves 1000 honor and sets the honor skill to 2, and option 3 is refused
            // after it.
            Assert.Equal((2, 1000), (Game.HonorSkill, Game.Honor));
        }

        [Fact]
        public void TalentTiersOpenByPointsSpentInTheSameBranch()
        {
            var learned = new HashSet<string>();
            // The 100-point a10 needs a1 to a5 learned and the points to pay for it. A learned
            // talent cannot be learned again, and another branch's tier stays shut.
            Assert.False(TalentSystem.CanLearn(Talent("a10"), learned, 3000));
            learned.UnionWith(new[] { "a1", "a2", "a3", "a4", "a5" });
            Assert.True(TalentSystem.CanLearn(Talent("a10"), learned, 3000));
            Assert.False(TalentSystem.CanLearn(Talent("a10"), learned, 99));
            Assert.False(TalentSystem.CanLearn(Talent("a1"), learned, 3000));
            Assert.False(TalentSystem.CanLearn(Talent("b7"), learned, 3000));
            learned.Add("a10");
            // a13 needs both a10 and a11, a16 needs a13, and x1 needs a16.
            Assert.False(TalentSystem.CanLearn(Talent("a13"), learned, 3000));
            learned.Add("a11");
            Assert.True(TalentSystem.CanLearn(Talent("a13"), learned, 3000));
            Assert.False(TalentSystem.CanLearn(Talent("a16"), learned, 3000));
            Assert.False(TalentSystem.CanLearn(Talent("x1"), learned, 3000));
            learned.Add("a13");
            Assert.True(TalentSystem.CanLearn(Talent("a16"), learned, 3000));
            learned.Add("a16");
            Assert.True(TalentSystem.CanLearn(Talent("x1"), learned, 3000));
            Assert.True(TalentSystem.CanLearn(Talent("f7"), learned, 3000));
        }

        [Fact]
        public void TheTalentBudgetIsRebasedKeepingOnlyEarnedRewards()
        {
            // A total of 3050 over a base of 3000 stays as it is, a total below its base drops to
            // 3000, and a save with no base and 10250 points becomes 3250.
            Assert.Equal((3250, 3000), Budget(GameData.NormalizeTalentBudget(new GrowthSave { talentPoints = 10250 })));
            Assert.Equal((3000, 3000), Budget(GameData.NormalizeTalentBudget(new GrowthSave { talentPoints = 500, talentPointBase = 1000 })));
            Assert.Equal((3050, 3000), Budget(GameData.NormalizeTalentBudget(new GrowthSave { talentPoints = 3050, talentPointBase = 3000 })));
        }
        static (int, int) Budget(GrowthSave save) { return (save.talentPoints, save.talentPointBase); }

        [Fact]
        public void WavesGrowOnTheThirdDifficultyAndBossesComeAlone()
        {
            Assert.Equal(100, GameData.BuildWave(1, 1).Count);
            var abyss = GameData.BuildWave(1, 3);
            // On difficulty 3 the first wave has 120 enemies of 900 HP at speed 110, against 100
            // enemies on difficulty 1.
            Assert.Equal((120, 900, 110f), (abyss.Count, abyss[0].hp, abyss[0].speed));
            var mixed = GameData.BuildWave(4, 3);
            Assert.Equal((120, EnemyKind.Normal, EnemyKind.Ranged), (mixed.Count, mixed[0].kind, mixed[1].kind));
            Assert.Single(GameData.BuildWave(5, 3));
            var eighth = GameData.BuildWave(8, 3);
            // Wave 4 alternates normal and ranged enemies, and wave 5 holds one enemy. Wave 8 adds
            // a headless knight after its 120, wave 11 is the abyss lord alone, and wave 12 is
            // empty.
            Assert.Equal((121, EnemyKind.HeadlessKnight), (eighth.Count, eighth.Last().kind));
            Assert.Equal(EnemyKind.AbyssLord, GameData.BuildWave(11, 2).Single().kind);
            Assert.Empty(GameData.BuildWave(12, 1));
            Assert.Equal(10, WaveManager.BatchCount(eighth, 0));
            Assert.Equal(10, WaveManager.BatchCount(eighth, 110));
            // Batches of 10 start at indices 0 and 110, while index 120 is the lone knight's batch
            // of 1. Wave 7 on difficulty 1 comes in fives.
            Assert.Equal(1, WaveManager.BatchCount(eighth, 120));
            Assert.Equal(5, WaveManager.BatchCount(GameData.BuildWave(7, 1), 0));
            // Three rows centre on zero, 100/3 apart.
            Assert.Equal((-33.333332f, 0f, 33.333332f), (WaveManager.RowOffset(0, 3), WaveManager.RowOffset(1, 3), WaveManager.RowOffset(2, 3)));
        }

        [Fact]
        public void SkillPointsAreLimitedPerSlotAndByLevel()
        {
            StartRun();
            Assert.False(Hero.Learn(4));
            Assert.False(Hero.Learn(3));
            Assert.True(Hero.Learn(2));
            // At level 1 slot 4 is refused, slot 3 waits for a higher level, and slot 2 takes the
            // point, leaving none for slot 0.
            Assert.False(Hero.Learn(0));
            while (Hero.Level < 100) Hero.GainExperience(Hero.NeededExperience - Hero.Experience);
            Assert.False(Hero.Learn(2));
            Assert.True(Hero.Learn(3));
            Assert.True(Hero.Learn(3));
            Assert.False(Hero.Learn(3));
            // At level 100 slot 2 stays at 1 and slot 3 stops at 2, with three points left.
            Assert.Equal((1, 2, 3), (Hero.SkillLevels[2], Hero.SkillLevels[3], Hero.SkillPoints));
        }

        [Fact]
        public void HitsGoThroughDefenseWithAtLeastOneDamage()
        {
            StartRun();
            var enemy = Target(100);
            // Against defense 100, a 150 hit deals 50 and a 50 hit deals the minimum of 1. The
            // third argument skips defense, and .5f halves it: 150 − 50 = 100.
            Assert.Equal(50, enemy.TakeDamage(150));
            Assert.Equal(1, enemy.TakeDamage(50));
            Assert.Equal(150, enemy.TakeDamage(150, false, true));
            Assert.Equal(100, enemy.TakeDamage(150, false, false, .5f));
            enemy.ApplyBleed(0, 10);
            // A bleed of 10 raises the 150 hit from 50 to 60.
            Assert.Equal(60, enemy.TakeDamage(150));
            Piece(GearType.Ring).owned = true;
            Piece(GearType.Bracelet).owned = true;
            Hero.RecalculateStats(true);
            // The ring and bracelet raise a 1000 hit to 1010 before the target's 100 defense is
            // taken off.
            Assert.Equal(1010 - 100, Hero.Hit(Target(100), 1000));
            Hero.Invulnerable(0);
            Hero.TakeDamage(1130);
            Assert.Equal(1000 - 990, Hero.Hp);
            Hero.RecalculateStats(true);
            // The geared hero took 990 of 1130. The recalculation refills HP to 1000, so the 300
            // hit's cost of 336 is counted from full.
            Hero.TakeDamage(300, 1);
            Assert.Equal(1000 - 336, Hero.Hp);
        }

        [Fact]
        public void FieldEnemiesStrikeTheHeroOnTheFieldElseTheBaseAndRangedOnesByProjectile()
        {
            StartRun();
            Wait(2);
            var melee = Game.SpawnEnemy(new EnemyStats(EnemyKind.Normal, 1000000, 0, 500, 0, 0, 0, 10), -1, (Vector2)Hero.transform.position + Vector2.right * 30);
            Wait(1.1f);
            Assert.True(Hero.Hp < Hero.MaxHp);
            // A field enemy beside the hero strikes the hero and leaves the base untouched.
            Assert.Equal(10000, Game.Home.Hp);
            melee.Despawn();
            EnterFirstRoom();
            Game.SpawnEnemy(new EnemyStats(EnemyKind.Ranged, 1000000, 0, 500, 0, 0, 0, 100), -1, GameData.Base + Vector2.down * 160);
            Engine.Frame();
            Assert.Single(Object.FindObjectsOfType<EnemyAttackProjectile>());
            Assert.Equal(10000, Game.Home.Hp);
            Wait(1);
            // With the hero in a room, a ranged field enemy below the base fires one projectile,
            // which takes about 500 of the base's HP when it lands.
            Assert.InRange(Game.Home.Hp, 9400, 9600);
        }

        [Fact]
        public void EffectsStackSlowAndStun()
        {
            StartRun();
            var enemy = Target(0);
            for (int i = 0; i < 12; i++) enemy.ApplyPoison(10, 1);
            // Twelve applications stop at 10 stacks. At 10 damage each, they take 100 HP within
            // 0.35 seconds and wear off within another second.
            Assert.Equal(10, enemy.PoisonStacks);
            int hp = enemy.Hp;
            Wait(.35f);
            Assert.Equal(hp - 100, enemy.Hp);
            Wait(1);
            Assert.Equal(0, enemy.PoisonStacks);
            var walker = Game.SpawnEnemy(GameData.BuildWave(1, 1)[0], -1, GameData.Portal);
            walker.Slow(.5f, 5);
            Wait(1);
            Assert.InRange(walker.transform.position.y, 48, 52);
            walker.Stun(1);
            Wait(.9f);
            // Slowed by half, the walker is near y = 50 after a second. While it is stunned, it
            // does not move.
            Assert.InRange(walker.transform.position.y, 48, 52);
        }

        [Fact]
        public void TranslationTakesTheLongestPhraseFirstAndTraditionalMapsCharacters()
        {
            Assert.Equal("第 3 波", Localization.Translate("第 3 波"));
            Localization.SetLanguage(GameLanguage.English);
            Assert.Equal("Wave 3", Localization.Translate("第 3 波"));
            // The whole destination phrase is matched before its parts, which gives one English
            // phrase.
            Assert.Equal("Destination: Fire Dragon Dungeon", Localization.Translate("通往：火龙副本"));
            Localization.SetLanguage(GameLanguage.TraditionalChinese);
            // Traditional Chinese comes from the simplified text one character at a time.
            Assert.Equal("遊戲設置 · 戰鬥", Localization.Translate("游戏设置 · 战斗"));
        }
    }
}
