/*
 * Plays short runs in game time and checks movement, rooms, dragon respawns, waves against the
 * base, the hero's hits and death, levels and rebirth, skill slots and proc effects. Keys are held
 * for set seconds, so positions and amounts are checked within ranges that allow for frame steps.
 * The state carries over from one step of a case to the next.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace DefenseMap.Tests
{
    /// <summary>Jobs 7 to 14: movement, rooms, dragons, waves, the hero's hits and death, levels, skills and effects.</summary>
    public class PlayTests : GameTest
    {
        [Fact]
        public void TheHeroWalksAtItsSpeedStaysOnTheMapAndTheCameraFollows()
        {
            StartRun();
            Vector3 start = Hero.transform.position;
            Hold(KeyCode.D, 1);
            // At speed 100, a one-second hold moves the hero about 100 units.
            Assert.InRange(Hero.transform.position.x - start.x, 98, 102);
            Assert.Equal(start.y, Hero.transform.position.y);
            Hold(KeyCode.RightArrow, 11);
            // The eleven-second hold ends with the hero held at x = 1980.
            Assert.Equal(1980, Hero.transform.position.x, 3);
            Camera cam = Camera.main;
            // The camera stops where its right view edge, half a view width (orthographicSize ×
            // aspect) from its centre, meets x = 2000. It still follows the hero on y.
            Assert.Equal(2000 - cam.orthographicSize * cam.aspect, cam.transform.position.x, 2);
            Assert.Equal(Hero.transform.position.y, cam.transform.position.y, 2);
        }

        [Fact]
        public void ATrainingRoomFightsRewardsRefillsAndHLeavesIt()
        {
            StartRun();
            EnterFirstRoom();
            Assert.Contains("初级练功房　N1", Screen);
            Assert.Equal(12, Enemies(0).Length);
            // The hero fights the room without input for six seconds. Its kills pay honor and
            // gold, and the gold here is thirteen times the honor.
            Wait(6);
            Assert.True(Game.Honor > 0);
            Assert.Equal(13 * Game.Honor, Game.Gold);
            Assert.True(Hero.Level > 1 || Hero.Experience > 0);
            foreach (var enemy in Enemies(0)) enemy.TakeDamage(1e6f);
            Engine.Frame();
            Assert.Empty(Enemies(0));
            // A cleared training room fills back to its twelve enemies about a second later.
            Wait(1.1f);
            Assert.Equal(12, Enemies(0).Length);
            Press(KeyCode.H);
            Assert.Equal(-1, Game.CurrentRoom);
            // H puts the hero at a fixed spot 120 left of and 100 below the base, and it removes
            // the room's enemies.
            Assert.Equal((Vector2)GameData.Base + new Vector2(-120, -100), (Vector2)Hero.transform.position);
            Assert.Empty(Enemies(0));
        }

        [Fact]
        public void EachDragonDropsItsPrizeAndReturnsThirtySecondsLater()
        {
            StartRun();
            Hold(KeyCode.A, 1.6f);
            Assert.Equal(5, Game.CurrentRoom);
            // Sixty seconds of invulnerability keep the hero alive through the thirty-second wait
            // below.
            Hero.Invulnerable(60);
            var dragon = Enemies(5).Single();
            Assert.Equal(EnemyKind.FireDragon, dragon.Stats.kind);
            dragon.TakeDamage(10000);
            int wounded = dragon.Hp;
            Wait(1);
            // A wounded dragon regains HP within a second.
            Assert.True(dragon.Hp > wounded);
            dragon.TakeDamage(1e9f);
            Assert.Equal(1, Game.FireHearts);
            Wait(29);
            Assert.Empty(Enemies(5));
            // Nothing is back at 29 seconds; the dragon has returned by 30.1.
            Wait(1.1f);
            Assert.Single(Enemies(5));
            Game.EnterRoom(6);
            Enemies(6).Single().TakeDamage(1e9f);
            Game.EnterRoom(7);
            Enemies(7).Single().TakeDamage(1e9f);
            // Rooms 6 and 7 pay a water heart and a rebirth book in the same way.
            Assert.Equal((1, 1), (Game.WaterHearts, Game.RebirthBooks));
        }

        [Fact]
        public void WavesLeaveThePortalAndStrikeTheBaseUntilItFalls()
        {
            StartRun();
            EnterFirstRoom();
            Game.Home.TakeDamage(5000);
            Wait(1);
            // From 5000 HP, the base regains about 100 in one second.
            Assert.InRange(Game.Home.Hp, 5095, 5105);
            Wait(25);
            Assert.Equal(0, Game.Waves.CurrentWave);
            Wait(3);
            // The first wave starts between 26 and 29 seconds in. The HUD then counts 100 monsters
            // and shows the next wave more than 110 seconds away.
            Assert.Equal(1, Game.Waves.CurrentWave);
            Assert.Matches("第 1 波　　剩余怪物 100　　下一波 11\\d\\.\\d秒", Screen);
            Wait(2);
            Assert.Equal(100, Game.Waves.FieldAlive);
            // The base gets up to 120 more seconds to fall. At 0 HP the game pauses on the defeat
            // screen.
            for (int i = 0; i < 120 && Game.Home.Hp > 0; i++) Wait(1);
            Assert.Equal(0, Game.Home.Hp);
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("基地被摧毁", Screen);
        }

        [Fact]
        public void TheHeroTakesHitsThroughDefenseDiesAndComesBackAtTheBase()
        {
            StartRun();
            EnterFirstRoom();
            Wait(2);
            // With the room's enemies removed, only these hits change the hero's HP.
            foreach (var enemy in Enemies(0)) enemy.Despawn();
            int hp = Hero.Hp;
            Hero.TakeDamage(300);
            // A 300 hit costs 200, so 100 defense is taken off. The 50 hit still costs its minimum
            // of 1.
            Assert.Equal(hp - 200, Hero.Hp);
            Hero.TakeDamage(50);
            Assert.Equal(hp - 201, Hero.Hp);
            Hero.TakeDamage(1e6f);
            Assert.False(Hero.IsAlive);
            Engine.Frame();
            // The death screen counts down 5.0 seconds, and then the hero returns at the base with
            // full HP.
            Assert.Contains("玩家已阵亡\n5.0 秒后在基地复活", Screen);
            Wait(5);
            Assert.True(Hero.IsAlive);
            Assert.Equal(Hero.MaxHp, Hero.Hp);
            Assert.Equal(-1, Game.CurrentRoom);
            Assert.DoesNotContain("玩家已阵亡", Screen);
        }

        [Fact]
        public void ExperienceRaisesLevelsAndRebirthStartsAgainWithMoreGrowth()
        {
            PlayerPrefs.SetString("DefenseMap.Growth", "{\"hp\":2,\"attack\":2,\"defense\":2,\"clears\":1,\"talentPoints\":3000,\"talentPointBase\":3000}");
            PlayerPrefs.Save();
            Launch();
            StartRun();
            Hero.GainExperience(100);
            // One level with a saved growth of 2 needs 105 experience for the next level and gives
            // HP 1000+102, attack 100+12 and defense 100+5.
            Assert.Equal((2, 105, 1102, 112, 105), (Hero.Level, Hero.NeededExperience, Hero.MaxHp, Hero.Attack, Hero.Defense));
            while (Hero.Level < 100) Hero.GainExperience(Hero.NeededExperience - Hero.Experience);
            Assert.Equal(1 + 5, Hero.SkillPoints);
            // Without a rebirth book, R leaves the hero at level 100.
            Press(KeyCode.R);
            Assert.Equal(100, Hero.Level);
            foreach (string id in new[] { "a1", "a2", "a3", "a4", "a5", "a6", "a7", "a8", "a9", "a10", "a11" }) Assert.True(Game.LearnTalent(TalentSystem.All.Single(t => t.id == id)), id);
            var enemy = Game.SpawnEnemy(new EnemyStats(EnemyKind.Training, 1000000000, 0, 0, 0, 0, 0, 10), 4, GameData.Rooms[4].center);
            int attack = Hero.Attack;
            // Up to 600 hits give the a10 proc its chances to raise attack. The enemy's billion HP
            // keeps it alive.
            for (int i = 0; i < 600 && Hero.Attack == attack; i++) Hero.Hit(enemy, 1);
            Assert.True(Hero.Attack > attack);
            Game.RebirthBooks = 1;
            Press(KeyCode.R);
            // The rebirth spends the book, and the hero restarts at level 1 with 1000 HP and one
            // skill point.
            Assert.Equal((1, 1, 0, 1, 1000), (Hero.Level, Game.Rebirths, Game.RebirthBooks, Hero.SkillPoints, Hero.MaxHp));
            // A temporary attack bonus that was running at the rebirth ends without taking its amount from the reborn hero.
            attack = Hero.Attack;
            Wait(5.1f);
            Assert.Equal(attack, Hero.Attack);
            Hero.GainExperience(100);
            // A level now adds 132 HP instead of 102, so the rebirth raised the HP growth by 30.
            Assert.Equal(1000 + 132, Hero.MaxHp);
        }

        [Fact]
        public void SkillSlotsSpendPointsAndKeysCastWithManaAndCooldown()
        {
            StartRun();
            EnterFirstRoom();
            // Hovering the first slot shows its tooltip. Pointing at nothing hides it on the next
            // frame.
            Assert.True(Engine.Point("回血波"));
            Assert.Contains("主动｜200MP｜10秒CD｜半径200", Screen);
            Engine.Point(null);
            Engine.Frame();
            Assert.DoesNotContain("主动｜200MP", Screen);
            Click("回血波");
            Click("回血波");
            Assert.Equal((1, 0), (Hero.SkillLevels[0], Hero.SkillPoints));
            Wait(2);
            int enemyHp = Enemies(0).Sum(e => e.Hp);
            Press(KeyCode.Alpha1);
            // The cast leaves about 800 MP after the tooltip's 200 cost, and the cooldown starts
            // at 10 seconds.
            Assert.InRange(Hero.Mp, 800, 802);
            Assert.InRange(Hero.Cooldown(0), 9.9f, 10);
            Assert.True(Enemies(0).Sum(e => e.Hp) < enemyHp);
            // A second press inside the cooldown spends nothing; MP only creeps up by
            // regeneration.
            Press(KeyCode.Alpha1);
            Assert.InRange(Hero.Mp, 800, 803);
            while (Hero.Level < 60) Hero.GainExperience(Hero.NeededExperience - Hero.Experience);
            Click("坚韧");
            Click("坚韧");
            Click("地震爆炸");
            Click("地震爆炸");
            // At level 60, slots 2 and 3 each take one level, and one point is left.
            Assert.Equal((1, 1, 1), (Hero.SkillLevels[2], Hero.SkillLevels[3], Hero.SkillPoints));
        }

        [Fact]
        public void AMageSkillStrikesWhereTheMouseAims()
        {
            StartRun(heroClass: "法师");
            EnterFirstRoom();
            Hero.GainExperience(100000);
            Click("冰冻术");
            // The farthest enemy is chosen, so a hit on it shows the skill landed at the aimed
            // point rather than near the hero.
            var target = Enemies(0).OrderByDescending(e => Vector2.Distance(e.transform.position, Hero.transform.position)).First();
            Aim(target.transform.position);
            int hp = target.Hp;
            Press(KeyCode.Alpha3);
            Assert.True(target.Hp < hp);
            Assert.Contains("眩晕", Screen);
        }

        [Fact]
        public void APiercingArrowKillsEveryWeakEnemyOnItsPath()
        {
            StartRun(heroClass: "弓箭手");
            EnterFirstRoom();
            Hero.GainExperience(100000);
            Click("穿梭箭");
            Vector2 start = Hero.transform.position;
            foreach (var e in Enemies(0)) e.Despawn();
            // Six enemies with 1 HP each stand 60 apart along +x, from 60 to 360 units out.
            var line = Enumerable.Range(1, 6).Select(i => Game.SpawnEnemy(new EnemyStats(EnemyKind.Training, 1, 0, 0, 0, 0, 0, 10), 0, start + Vector2.right * 60 * i)).ToArray();
            Aim(start + Vector2.right * 300);
            Press(KeyCode.Alpha4);
            Wait(2);
            Assert.All(line, e => Assert.True(e.Dead));
        }

        [Fact]
        public void ProcTalentsBleedPoisonShockAndBurnTheEnemies()
        {
            StartRun();
            string[] chain = { "a1", "a2", "a3", "a4", "a5", "a6", "a7", "a8", "a9", "a10", "a11", "a12", "a13", "a14", "a15", "a16", "x1", "p1", "l1", "f1" };
            foreach (string id in chain) Assert.True(Game.LearnTalent(TalentSystem.All.Single(t => t.id == id)), id);
            var enemy = Game.SpawnEnemy(new EnemyStats(EnemyKind.Training, 1000000000, 0, 0, 0, 0, 0, 10), 4, GameData.Rooms[4].center);
            for (int i = 0; i < 600; i++) Hero.Hit(enemy, 1);
            // With a billion HP, the enemy survives all 600 hits, which gives each proc time to
            // fire.
            Assert.True(enemy.Bleeding && enemy.PoisonStacks > 0 && enemy.Shocked && enemy.Burning);
            int hp = enemy.Hp;
            Wait(1.1f);
            // Over 1.1 seconds with no hits, the enemy still loses HP to the running effects.
            Assert.True(enemy.Hp < hp);
        }
    }
}
