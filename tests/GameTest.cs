using System;
using System.IO;
using System.Linq;
using DefenseMap;
using UnityEngine;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DefenseMap.Tests
{
    /// <summary>Each test starts a fresh game, as a new launch, with its own PlayerPrefs file.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "defensemap-test-" + Guid.NewGuid() + ".json");

        readonly TextWriter standardError = Console.Error;
        readonly StringWriter log = new StringWriter();

        /// <summary>The stand-in's Debug.LogException writes to standard error: a test fails when the game logged an exception.</summary>
        protected GameTest()
        {
            Console.SetError(log);
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsPath);
            Launch();
        }
        public void Dispose()
        {
            Console.SetError(standardError);
            File.Delete(prefsPath);
            standardError.Write(log);
            Assert.DoesNotContain("Exception", log.ToString());
        }

        /// <summary>A new launch; Localization's once-per-launch load is made to run again, as a new process would.</summary>
        protected static void Launch()
        {
            typeof(Localization).GetField("loaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            Engine.Launch(typeof(GameBootstrap).Assembly);
            Engine.Frame();
        }
        protected static GameBootstrap Game => GameBootstrap.Instance;
        protected static HeroController Hero => Game.Hero;
        protected static string Screen => string.Join("\n", Engine.ScreenTexts());
        protected static void Click(string text) { Assert.True(Engine.Click(text), "no button shows " + text + " on\n" + Screen); Engine.Frame(); }
        protected static void Press(KeyCode key) { Engine.KeyDown(key); Engine.Frame(); Engine.KeyUp(key); Engine.Frame(); }
        protected static void Wait(float seconds) { Engine.Run(seconds); }
        protected static void Hold(KeyCode key, float seconds) { Engine.KeyDown(key); Engine.Run(seconds); Engine.KeyUp(key); Engine.Frame(); }

        /// <summary>Chinese, a difficulty card and a class card, then the talents confirmed.</summary>
        protected static void StartRun(string difficulty = "标准防守", string heroClass = "剑士")
        {
            Click("简体中文");
            Click(difficulty);
            Click(heroClass);
            Click("确定天赋并开始游戏");
        }
        /// <summary>Walks up from the base to the first training gate.</summary>
        protected static void EnterFirstRoom() { Hold(KeyCode.W, 2.6f); Wait(.1f); Assert.Equal(0, Game.CurrentRoom); }
        /// <summary>Kills count enemies, each worth gold, in the last training room (they stand still while the hero is elsewhere).</summary>
        protected static void Kill(int count = 1, int gold = 0, int experience = 0)
        {
            for (int i = 0; i < count; i++)
                Game.SpawnEnemy(new EnemyStats(EnemyKind.Training, 1, 0, 0, 0, experience, gold, 10), 4, GameData.Rooms[4].center).TakeDamage(10);
        }
        /// <summary>Puts the mouse over a point of the world.</summary>
        protected static void Aim(Vector2 point)
        {
            Camera cam = Camera.main;
            Vector2 offset = point - (Vector2)cam.transform.position;
            Engine.SetMouse((cam.rect.x + cam.rect.width * (offset.x / (cam.orthographicSize * cam.aspect) * .5f + .5f)) * Engine.ScreenWidth,
                (cam.rect.y + cam.rect.height * (offset.y / cam.orthographicSize * .5f + .5f)) * Engine.ScreenHeight);
        }
        protected static EnemyController[] Enemies(int room) { return EnemyController.Active.Where(e => e && e.Room == room).ToArray(); }
    }
}
