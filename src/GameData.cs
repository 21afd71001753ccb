/*
 * Static map layout, hero tables and enemy stat builders for a 2000-unit square map. Enemy
 * builders create plain stat values and pass each through Scale, which multiplies hp and attack by
 * the difficulty factor and adds speed on difficulty 3. Add repeats one scaled entry into a wave
 * list and raises the count by 20% on difficulty 3 unless told not to. Training and Dragon return
 * single scaled enemies keyed by room index: Training and its count and column helpers take 0–4,
 * and Dragon takes 5, 6 or any other value. NormalizeTalentBudget rebases a save onto
 * DefaultTalentPoints while keeping the points earned above the old base.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DefenseMap
{
    public static class GameData
    {
        public const float MapSize = 2000f;
        public const float WaveInterval = 120f;
        public const int MaxLevel = 400;
        public const int MaxEnhance = 10;
        public const int DefaultTalentPoints = 3000;
        /// <summary>
        /// Difficulty 1, 2 and 3 give 50, 100 and 200 points; any other value gives 0.
        /// </summary>
        public static int ClearTalentReward(int difficulty) { return difficulty == 1 ? 50 : difficulty == 2 ? 100 : difficulty == 3 ? 200 : 0; }
        public static GrowthSave NormalizeTalentBudget(GrowthSave saved)
        {
            // A save without a positive base is treated as having a base of 10000.
            int oldBudget = saved.talentPointBase > 0 ? saved.talentPointBase : 10000;
            // Only the surplus over the old base is kept, and it is clamped at zero. For example,
            // 10150 points with base 0 gives oldBudget 10000 and rewardTokens 150, so the save
            // ends with 3150 points on a base of 3000.
            int rewardTokens = Mathf.Max(0, saved.talentPoints - oldBudget);
            saved.talentPoints = DefaultTalentPoints + rewardTokens;
            saved.talentPointBase = DefaultTalentPoints;
            return saved;
        }
        public static readonly Vector2 Portal = new Vector2(1000f, 0f);
        public static readonly Vector2 Base = new Vector2(1000f, 1750f);
        /// <summary>
        /// Five gates lie on the line y = 1900, from x 900 to 1300 in steps of 100.
        /// </summary>
        public static readonly Vector2[] TrainingGates = {
            new Vector2(900f, MapSize - 100f), new Vector2(1000f, MapSize - 100f), new Vector2(1100f, MapSize - 100f),
            new Vector2(1200f, MapSize - 100f), new Vector2(1300f, MapSize - 100f)
        };
        public static readonly Vector2 FireGate = new Vector2(700f, 1650f), WaterGate = new Vector2(700f, 1550f), WoodGate = new Vector2(700f, 1450f);
        /// <summary>
        /// The first five entries share one size and are stacked 100 units apart in y at x 50. The
        /// last three are larger areas stacked down the right side, and indices 5–7 line up with
        /// the rooms that Dragon handles.
        /// </summary>
        public static readonly RoomSpec[] Rooms = {
            new RoomSpec(50f,50f,260f,260f,"初级练功房", new Vector2(75f,280f), new Vector2(180f,170f)),
            new RoomSpec(50f,150f,260f,260f,"中级练功房", new Vector2(75f,380f), new Vector2(180f,280f)),
            new RoomSpec(50f,250f,260f,260f,"上级练功房", new Vector2(75f,480f), new Vector2(180f,380f)),
            new RoomSpec(50f,350f,260f,260f,"高级练功房", new Vector2(75f,580f), new Vector2(180f,480f)),
            new RoomSpec(50f,450f,260f,260f,"特级练功房", new Vector2(75f,680f), new Vector2(180f,580f)),
            new RoomSpec(1450f,40f,500f,520f,"火龙副本", new Vector2(1500f,500f), new Vector2(1700f,270f)),
            new RoomSpec(1450f,610f,500f,520f,"水龙副本", new Vector2(1500f,1070f), new Vector2(1700f,840f)),
            new RoomSpec(1450f,1180f,500f,520f,"木龙副本", new Vector2(1500f,1640f), new Vector2(1700f,1410f))
        };

        /// <summary>
        /// Swordsman and Archer are matched explicitly, and every other class falls through to the
        /// last stat set.
        /// </summary>
        public static HeroStats Hero(HeroClass value)
        {
            if (value == HeroClass.Swordsman) return new HeroStats(1000,1000,100,100,100,1.5f);
            if (value == HeroClass.Archer) return new HeroStats(700,1200,120,80,130,2f);
            return new HeroStats(500,1500,150,30,80,1f);
        }
        public static string HeroName(HeroClass value) { return value == HeroClass.Archer ? "弓箭手" : value == HeroClass.Swordsman ? "剑士" : "法师"; }
        /// <summary>
        /// A new array is allocated on each call, so callers may modify it freely.
        /// </summary>
        public static string[] Skills(HeroClass value)
        {
            if (value == HeroClass.Swordsman) return new[] { "回血波", "突击姿态", "坚韧", "地震爆炸" };
            if (value == HeroClass.Archer) return new[] { "多重分裂箭", "箭雨", "树胶陷阱", "穿梭箭" };
            return new[] { "火球术", "黑洞", "冰冻术", "火焰爆发" };
        }
        /// <summary>
        /// Only 1 and 2 are matched. Every other value, including 3 and 0, gets the 9x factor.
        /// </summary>
        public static float DifficultyMultiplier(int difficulty) { return difficulty == 2 ? 3f : difficulty == 1 ? 1f : 9f; }

        /// <summary>
        /// The reward grows linearly with the wave. For example, the fire reward in wave 3 is 10 +
        /// 3 * 3 = 19.
        /// </summary>
        private static int Reward(int baseValue, int wave, int scale) { return baseValue + wave * scale; }
        private static EnemyStats Scale(EnemyStats value, int difficulty)
        {
            float m = DifficultyMultiplier(difficulty);
            // Scaling floors after multiplying, so on difficulty 2 an hp of 400 becomes 1200.
            value.hp = Mathf.FloorToInt(value.hp * m);
            value.attack = Mathf.FloorToInt(value.attack * m);
            if (difficulty == 3) value.speed += 10f;
            return value;
        }
        private static void Add(List<EnemyStats> list, int count, EnemyStats value, int difficulty, bool scaleCount = true)
        {
            // Difficulty 3 raises the count by 20% and rounds up, so 100 becomes 120 and 5 becomes
            // 6. A count of 1 would round up to 2, which is why single bosses pass scaleCount as
            // false.
            int amount = difficulty == 3 && scaleCount ? Mathf.CeilToInt(count * 12 / 10f) : count;
            // Stats are scaled once before the loop, so every repeated entry carries the same
            // scaled values.
            value = Scale(value, difficulty);
            for (int i = 0; i < amount; i += 1) list.Add(value);
        }
        public static List<EnemyStats> BuildWave(int wave, int difficulty)
        {
            List<EnemyStats> list = new List<EnemyStats>();
            // These three base reward curves are shared by several cases. For example, wood in
            // wave 5 is 1000 + 5 * 5 = 1025.
            int fire = Reward(10, wave, 3), water = Reward(20, wave, 3), wood = Reward(1000, wave, 5);
            // Only waves 1–11 are defined; any other wave returns an empty list.
            switch (wave)
            {
                case 1: Add(list, 100, new EnemyStats(EnemyKind.Normal,100,100,10,0,10,fire,10,1,false,0,0), difficulty); break;
                case 2: Add(list, 100, new EnemyStats(EnemyKind.Normal,400,100,100,0,20,fire,10,1,false,0,0), difficulty); break;
                case 3: Add(list, 100, new EnemyStats(EnemyKind.Ranged,1000,100,200,0,45,water,100,1,false,0,0), difficulty); break;
                case 4:
                    // Wave 4 is built inline instead of with Add so that kinds alternate: even
                    // indices get Normal with the fire reward and odd indices get Ranged with the
                    // water reward. The 120 on difficulty 3 repeats Add's 20% increase by hand.
                    int count = difficulty == 3 ? 120 : 100;
                    for (int i=0;i<count;i+=1) list.Add(Scale(new EnemyStats(i % 2 == 0 ? EnemyKind.Normal : EnemyKind.Ranged,2500,100,700,0,70,i % 2 == 0 ? fire : water,i % 2 == 0 ? 10 : 100,1,false,0,0), difficulty));
                    break;
                case 5: Add(list, 1, new EnemyStats(EnemyKind.HeadlessKnight,50000,150,2000,1000,10000,wood,30,1,true,0,0), difficulty, false); break;
                case 6: Add(list, 150, new EnemyStats(EnemyKind.Druid,10000,WaveInterval,1000,500,200,Reward(30, wave, 4),20,1,false,0,0), difficulty); break;
                case 7: Add(list, 5, new EnemyStats(EnemyKind.BoneDragon,50000,150,2000,1200,12000,wood,10,1,false,0,0), difficulty); break;
                // Wave 8 appends 100 druids, whose count is scaled, followed by one unscaled-count
                // headless knight.
                case 8: Add(list, 100, new EnemyStats(EnemyKind.Druid,22000,200,1500,1000,700,Reward(70, wave, 5),20,1,false,0,0), difficulty); Add(list, 1, new EnemyStats(EnemyKind.HeadlessKnight,150000,180,4000,2000,50000,Reward(300, wave, 5),30,1,true,0,0), difficulty, false); break;
                case 9: Add(list, 200, new EnemyStats(EnemyKind.Troll,40000,80,2000,1500,2000,Reward(220, wave, 6),10,1,false,0,0), difficulty); break;
                case 10: Add(list, 10, new EnemyStats(EnemyKind.Golem,150000,100,3000,2500,50000,Reward(600, wave, 6),10,1,false,0,0), difficulty); break;
                // The final boss has a fixed reward that does not grow with the wave number.
                case 11: Add(list, 1, new EnemyStats(EnemyKind.AbyssLord,1000000,100,5000,3000,100000,100000,50,1,true,0,0), difficulty, false); break;
            }
            return list;
        }
        public static EnemyStats Training(int room, int wave, int difficulty)
        {
            // The arrays are parallel and indexed by room 0–4; any other room throws an index
            // exception.
            int[] hp = {500,2500,10000,50000,250000}, atk={50,300,1500,2500,5000}, gold={50,200,500,2000,10000}, exp={10,30,100,300,1000}, spd={3,10,30,100,300};
            // Wave 0 or below counts as 1. For example, room 2 in wave 5 gives 100 + 5 * 30 = 250.
            int reward = exp[room] + Mathf.Max(1, wave) * spd[room];
            // The computed reward fills two stat fields, and only room 4 gets the nonzero 0.1 in
            // the last field.
            return Scale(new EnemyStats(EnemyKind.Training,hp[room],22,atk[room],gold[room],reward,reward,18,1,false,0,room == 4 ? 0.1f : 0f), difficulty);
        }
        public static int TrainingCount(int room) { return new[] { 12,16,20,25,30 }[room]; }
        public static int TrainingColumns(int room) { return new[] { 4,4,5,5,6 }[room]; }
        /// <summary>
        /// Room 5 is fire and room 6 is water; every other value, including 7, falls through to the
        /// wood dragon.
        /// </summary>
        public static EnemyStats Dragon(int room, int difficulty)
        {
            EnemyStats value;
            if (room == 5) value = new EnemyStats(EnemyKind.FireDragon,50000,18,5000,500,1000,1000,35,1,true,0.05f,0);
            else if (room == 6) value = new EnemyStats(EnemyKind.WaterDragon,250000,18,8000,DefaultTalentPoints,DefaultTalentPoints,DefaultTalentPoints,200,0.5f,true,0.05f,0);
            else value = new EnemyStats(EnemyKind.WoodDragon,1500000,20,10000,5500,0,0,200,1,true,0.05f,0);
            return Scale(value, difficulty);
        }
        /// <summary>
        /// Enemies map to three sprite groups, and every kind not listed, such as bosses, dragons
        /// and golems, gets the boss sprite.
        /// </summary>
        public static string EnemySprite(EnemyKind kind) { return kind == EnemyKind.Normal || kind == EnemyKind.Troll || kind == EnemyKind.Training ? "lpc_enemy_normal_walk" : kind == EnemyKind.Ranged || kind == EnemyKind.Druid ? "lpc_enemy_ranged_walk" : "lpc_enemy_boss_walk"; }
        /// <summary>
        /// The delay between spawns halves from wave 6 onward.
        /// </summary>
        public static float SpawnInterval(int wave) { return wave < 6 ? 0.3f : 0.15f; }
    }
}
