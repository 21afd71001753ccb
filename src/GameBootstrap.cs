/*
 * Creates and runs one game session. After the first scene loads, it spawns a single controller
 * that builds the camera, ground, portals, hidden dungeon rooms, minimap and HUD. It then walks
 * the player through language, difficulty and class choice. The controller owns every run resource
 * (gold, honor, hearts, books, gear, learned talents) and a lasting growth record kept as JSON in
 * PlayerPrefs. StartGame spawns the hero and pauses on the talent tree, and ConfirmTalentsAndStart
 * unpauses and begins the waves. After that, Update moves the hero into rooms at gates,
 * EnemyKilled pays rewards and schedules respawns, and the shop, honor, base and talent methods
 * spend the shared resources before asking the hero to recompute stats.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DefenseMap
{
    public class GameBootstrap : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so each new controller, such as the one created after Restart reloads
        /// the scene, replaces the previous reference.
        /// </summary>
        public static GameBootstrap Instance { get; private set; }
        public HeroController Hero { get; private set; }
        public BaseController Home { get; private set; }
        public WaveManager Waves { get; private set; }
        public HUD Hud { get; private set; }
        public int Gold { get; private set; }
        public int Honor { get; private set; }
        public int FireHearts { get; private set; }
        public int WaterHearts { get; private set; }
        /// <summary>
        /// Unlike the other counters, these two have public setters, so other code can change them
        /// directly.
        /// </summary>
        public int RebirthBooks { get; set; }
        public int Rebirths { get; set; }
        public int TalentPoints { get; private set; }
        public GrowthSave Growth { get; private set; }
        public int HonorSkill { get; private set; }
        public bool Started { get; private set; }
        /// <summary>
        /// Stays at 1 until ChooseDifficulty runs. A value of 1 also turns on the GameplayGuide,
        /// and CompleteRun uses it as the growth gain.
        /// </summary>
        public int Difficulty { get; private set; } = 1;
        /// <summary>
        /// -1 means the hero is on the open map. Per Update, 0–4 are the training rooms and 5, 6
        /// and 7 are the fire, water and wood dragon rooms.
        /// </summary>
        public int CurrentRoom { get; private set; } = -1;
        /// <summary>
        /// Awake fills this with one entry per GearType, and BuyGear looks entries up by type.
        /// </summary>
        public readonly List<GearState> Gear = new List<GearState>();
        public readonly HashSet<string> LearnedTalents = new HashSet<string>();
        /// <summary>
        /// Indexed in the same order as GameData.Rooms, so UpdateRoomVisuals can show only the
        /// entry whose index equals CurrentRoom.
        /// </summary>
        readonly List<GameObject> roomVisuals = new List<GameObject>();
        /// <summary>
        /// Set by the first class pick and never cleared in this controller. It separates the first
        /// pick, which fully resets the run, from a re-pick made through ReturnToClassSelection.
        /// </summary>
        bool preparingRun;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Boot()
        {
            // Adds a controller only when the scene has none, so a scene that already holds one is
            // not doubled.
            if (Object.FindObjectOfType<GameBootstrap>() == null) new GameObject("DefenseMap Game").AddComponent<GameBootstrap>();
        }
        void Awake()
        {
            Instance = this;
            Application.targetFrameRate = 120;
            // Time.timeScale is global and survives scene loads, so a paused value of 0 would
            // otherwise carry into a new session.
            Time.timeScale = 1;
            foreach (GearType type in System.Enum.GetValues(typeof(GearType))) Gear.Add(new GearState(type));
            // Growth must be loaded before any class pick, because ResetRunState reads the talent
            // points from it.
            LoadGrowth();
            // The world is built before the HUD so that Home and Waves exist when StartGame binds
            // them. The choices then chain through callbacks: language, then difficulty, then
            // class.
            BuildWorld();
            Hud = BuildUI();
            Hud.ShowLanguageChoice(ChooseLanguage);
        }
        void LoadGrowth()
        {
            string json = PlayerPrefs.GetString("DefenseMap.Growth", "");
            // With no saved record, a starter record with 3000 talent points is used. Otherwise
            // the stored JSON is deserialized.
            GrowthSave loaded = string.IsNullOrEmpty(json) ? new GrowthSave { talentPoints = 3000, talentPointBase = 3000 } : JsonUtility.FromJson<GrowthSave>(json);
            Growth = GameData.NormalizeTalentBudget(loaded);
            // Only a record that came from storage and was changed by normalization is written
            // back. A fresh default record is not saved here.
            if (!string.IsNullOrEmpty(json) && (loaded.talentPoints != Growth.talentPoints || loaded.talentPointBase != Growth.talentPointBase)) SaveGrowth();
            TalentPoints = Growth.talentPoints;
        }
        /// <summary>
        /// PlayerPrefs.Save writes to disk at once instead of waiting for the application to quit.
        /// </summary>
        void SaveGrowth() { PlayerPrefs.SetString("DefenseMap.Growth", JsonUtility.ToJson(Growth)); PlayerPrefs.Save(); }
        public void ChooseLanguage(GameLanguage language)
        {
            Localization.SetLanguage(language);
            Hud.ShowDifficultyChoice(ChooseDifficulty);
        }
        public void ChooseDifficulty(int value) { Difficulty = value; Hud.ShowClassChoice(StartGame); }
        void StartGame(HeroClass heroClass)
        {
            // Once the run has started, any further class pick is ignored.
            if (Started) return;
            // The first pick zeroes the whole run. A repeated pick only refunds talents, by
            // clearing the learned set and restoring the points from Growth.
            if (!preparingRun) { ResetRunState(); preparingRun = true; }
            else { LearnedTalents.Clear(); TalentPoints = Growth.talentPoints; }
            ClearPreviewHero();
            // Archer and Swordsman have their own sprites, and every other class falls through to
            // the mage set.
            string heroSprite = heroClass == HeroClass.Archer ? "archer" : heroClass == HeroClass.Swordsman ? "swordsman" : "mage_clean";
            string walkPrefix = heroClass == HeroClass.Archer ? "lpc_archer_walk" : heroClass == HeroClass.Swordsman ? "lpc_swordsman_walk" : "lpc_mage_clean_walk";
            string attackPrefix = heroClass == HeroClass.Archer ? "lpc_archer_attack" : heroClass == HeroClass.Swordsman ? "lpc_swordsman_attack" : "lpc_mage_clean_attack";
            // The hero spawns at an offset of (-120, -100) from the base, the same spot ReturnBase
            // teleports to.
            var heroObject = RuntimeVisuals.Visual(GameData.HeroName(heroClass), GameData.Base + new Vector2(-120, -100), new Vector2(128, 128), Color.white, 10, heroSprite);
            heroObject.AddComponent<ActorAnimator>().Initialize(walkPrefix, attackPrefix);
            Hero = heroObject.AddComponent<HeroController>();
            Hero.Initialize(heroClass);
            // Reuses an existing CameraFollow on the main camera and adds one only when none is
            // present.
            var cameraFollow = Camera.main.gameObject.GetComponent<CameraFollow>(); if (!cameraFollow) cameraFollow = Camera.main.gameObject.AddComponent<CameraFollow>();
            cameraFollow.target = heroObject.transform;
            Hud.Bind(Hero, Waves, Home);
            Hud.ShowTalentTree(true);
            // The run stays paused on the talent tree until ConfirmTalentsAndStart.
            SetPaused(true);
        }
        public void ReturnToClassSelection()
        {
            // Only valid during preparation, meaning after a class pick and before talents are
            // confirmed.
            if (Started || !preparingRun) return;
            ClearPreviewHero();
            SetPaused(true);
            Hud.ShowPreGameClassChoice(StartGame);
            // The follow target has been cleared, so the camera is put back at the same start
            // position BuildWorld uses.
            if (Camera.main) Camera.main.transform.position = new Vector3(1000, 1625, -10);
        }
        void ClearPreviewHero()
        {
            if (Camera.main) { var follower = Camera.main.GetComponent<CameraFollow>(); if (follower) follower.target = null; }
            if (Hero)
            {
                var obsolete = Hero.gameObject;
                // Destroy takes effect only at the end of the frame. Deactivating first hides the
                // old hero and stops its updates for the rest of this frame.
                obsolete.SetActive(false);
                Destroy(obsolete);
                Hero = null;
            }
        }
        void ResetRunState()
        {
            // The chained assignment zeroes every resource counter, including Rebirths and the
            // honor skill.
            Gold = Honor = FireHearts = WaterHearts = RebirthBooks = Rebirths = HonorSkill = 0;
            TalentPoints = Growth.talentPoints;
            LearnedTalents.Clear(); CurrentRoom = -1; Started = false;
            // Each item goes back to unowned, level 0, tier 0 and no enchant (-1).
            foreach (var gear in Gear) { gear.owned = false; gear.level = 0; gear.tier = 0; gear.enchantIndex = -1; }
            // Both guards let this run safely before the world objects exist.
            if (Home) Home.ResetBase(); if (Waves) Waves.ResetWaves();
        }
        public void ConfirmTalentsAndStart()
        {
            if (Started) return;
            Started = true; SetPaused(false); Waves.Begin();
            // The tutorial guide is attached to the HUD object only on difficulty 1.
            if (Difficulty == 1) Hud.gameObject.AddComponent<GameplayGuide>().Begin();
        }
        /// <summary>
        /// A time scale of 0 stops scaled time. That freezes the portal cooldown based on Time.time
        /// and the WaitForSeconds delays in RespawnRoom.
        /// </summary>
        public void SetPaused(bool value) { Time.timeScale = value ? 0 : 1; }

        void BuildWorld()
        {
            Camera cam = Camera.main;
            // Creates a tagged camera when the scene has no MainCamera, so Camera.main resolves
            // afterwards.
            if (!cam) { cam = new GameObject("Main Camera").AddComponent<Camera>(); cam.tag = "MainCamera"; }
            RuntimeAudio.InitializeListener(cam);
            cam.orthographic = true; cam.orthographicSize = 265; cam.backgroundColor = new Color(.025f, .06f, .04f);
            // The viewport covers the full width and the band from 16.7% to 91.1% of screen
            // height.
            cam.rect = new Rect(0, .167f, 1, .744f); cam.transform.position = new Vector3(1000, 1625, -10);

            // A 4×4 grid of 500-unit tiles centred at 250, 750, 1250 and 1750 covers the 0–2000
            // square used by MovementBounds and CameraFollow.
            for (int x = 0; x < 4; x++) for (int y = 0; y < 4; y++)
                RuntimeVisuals.Visual("Grass", new Vector2(250 + x * 500, 250 + y * 500), new Vector2(500, 500), Color.white, -20, "texture_grass_hd");
            // Seven segments, 252 units tall and placed every 250 units, overlap by 2 units and
            // span y ≈ -1 to 1751 along x = 1000.
            for (int i = 0; i < 7; i++) RuntimeVisuals.Visual("Stone Road " + i, new Vector2(1000, 125 + i * 250), new Vector2(145, 252), Color.white, -12, "texture_floor_hd");
            var portal = RuntimeVisuals.Visual("Monster Portal", GameData.Portal, new Vector2(150, 150), Color.white, -2, "portal");
            RuntimeVisuals.AnimatePortal(portal, new Color(1f, .34f, .24f), 78f, 11f);
            var monsterPortalLabel = RuntimeVisuals.WorldLabel("Monster Portal Label", GameData.Portal + Vector2.up * 50, "怪物出口｜通往：主基地", new Color(1f, .45f, .35f), 300);
            monsterPortalLabel.transform.SetParent(portal.transform, true);
            var baseObject = RuntimeVisuals.Visual("Main Base", GameData.Base, new Vector2(210, 210), Color.white, -1, "base");
            Home = baseObject.AddComponent<BaseController>(); Home.Initialize();
            RuntimeVisuals.BaseSmoke(GameData.Base);
            RuntimeVisuals.WorldLabel("Base Label", GameData.Base + Vector2.down * 125, "主基地", new Color(1, .86f, .4f), 34);
            // This label array and the colour array below each hold five entries, indexed by
            // training gate.
            string[] training = { "初级\n练功房", "中级\n练功房", "上级\n练功房", "高级\n练功房", "特级\n练功房" };
            for (int i = 0; i < GameData.TrainingGates.Length; i++)
            {
                Color c = new[] { Color.white, new Color(.25f,.6f,1), new Color(.35f,1,.4f), new Color(.75f,.35f,1), new Color(1,.8f,.25f) }[i];
                var gate = RuntimeVisuals.Visual("Training Gate " + i, GameData.TrainingGates[i], new Vector2(70, 90), c, 1, "portal");
                RuntimeVisuals.AnimatePortal(gate, c, 44, 7);
                var gateLabel = RuntimeVisuals.WorldLabel("Training Label " + i, GameData.TrainingGates[i] + Vector2.up * 50, "通往：" + training[i], c, 200);
                gateLabel.transform.SetParent(gate.transform, true);
            }
            var fire = RuntimeVisuals.Visual("Fire Gate", GameData.FireGate, new Vector2(80, 100), new Color(1, .3f, .1f), 1, "portal");
            RuntimeVisuals.AnimatePortal(fire, new Color(1, .3f, .08f), 50, 8);
            var water = RuntimeVisuals.Visual("Water Gate", GameData.WaterGate, new Vector2(80, 100), new Color(.1f, .7f, 1), 1, "portal");
            RuntimeVisuals.AnimatePortal(water, new Color(.1f, .72f, 1), 50, 8);
            var wood = RuntimeVisuals.Visual("Wood Gate", GameData.WoodGate, new Vector2(80, 100), new Color(.2f, 1, .35f), 1, "portal");
            RuntimeVisuals.AnimatePortal(wood, new Color(.2f, 1, .35f), 50, 8);
            var fireLabel = RuntimeVisuals.WorldLabel("Fire Label", GameData.FireGate + Vector2.up * 50, "通往：火龙副本", new Color(1, .55f, .3f), 240);
            fireLabel.transform.SetParent(fire.transform, true);
            var waterLabel = RuntimeVisuals.WorldLabel("Water Label", GameData.WaterGate + Vector2.up * 50, "通往：水龙副本", new Color(.3f, .8f, 1), 240);
            waterLabel.transform.SetParent(water.transform, true);
            var woodLabel = RuntimeVisuals.WorldLabel("Wood Label", GameData.WoodGate + Vector2.up * 50, "通往：木龙副本", new Color(.4f, 1f, .5f), 240);
            woodLabel.transform.SetParent(wood.transform, true);

            // Each room gets one root holding its floor, four walls and a label. The root is
            // disabled so the room stays hidden until UpdateRoomVisuals shows it.
            for (int i = 0; i < GameData.Rooms.Length; i++)
            {
                RoomSpec r = GameData.Rooms[i];
                // Rooms 5, 6 and 7 get red, blue and green floor tints, and the training rooms are
                // untinted.
                Color tint = i == 5 ? new Color(.55f, .22f, .15f) : i == 6 ? new Color(.15f, .35f, .55f) : i == 7 ? new Color(.2f, .45f, .22f) : Color.white;
                GameObject roomRoot = new GameObject(r.title + " Visuals"); roomVisuals.Add(roomRoot);
                RuntimeVisuals.Visual(r.title, r.bounds.center, r.bounds.size, tint, -16, "texture_floor_hd").transform.SetParent(roomRoot.transform, true);
                // Walls are 14 units thick and centred on the edges of the room bounds, so they
                // straddle the border.
                MakeWall(new Vector2(r.bounds.center.x, r.bounds.yMin), new Vector2(r.bounds.width, 14), roomRoot.transform); MakeWall(new Vector2(r.bounds.center.x, r.bounds.yMax), new Vector2(r.bounds.width, 14), roomRoot.transform);
                MakeWall(new Vector2(r.bounds.xMin, r.bounds.center.y), new Vector2(14, r.bounds.height), roomRoot.transform); MakeWall(new Vector2(r.bounds.xMax, r.bounds.center.y), new Vector2(14, r.bounds.height), roomRoot.transform);
                var roomLabel = RuntimeVisuals.WorldLabel(r.title + " Label", new Vector2(r.bounds.center.x, r.bounds.yMax - 26), r.title, new Color(1, .9f, .62f), 26);
                roomLabel.transform.SetParent(roomRoot.transform, true);
                roomRoot.SetActive(false);
            }
            Waves = gameObject.AddComponent<WaveManager>();
            BuildMinimap();
        }
        void MakeWall(Vector2 p, Vector2 size, Transform parent) { RuntimeVisuals.Visual("Wall", p, size, Color.white, -10, "texture_wall_hd").transform.SetParent(parent, true); }
        /// <summary>
        /// Views the whole map: a size of 1000 centred on (1000, 1000) spans 0–2000 vertically. It
        /// sits in the top-right of the screen and draws above the main camera because of its
        /// higher depth.
        /// </summary>
        void BuildMinimap()
        {
            var camObj = new GameObject("Minimap Camera"); var cam = camObj.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 1000;
            cam.transform.position = new Vector3(1000, 1000, -30);
            cam.rect = new Rect(.78f, .64f, .21f, .25f);
            cam.depth = 5;
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = new Color(.02f, .05f, .03f);
            // Excludes layer 5, the layer BuildUI assigns to the canvas.
            cam.cullingMask = ~(1 << 5);
        }

        HUD BuildUI()
        {
            // An EventSystem is created only if none exists, because UI input depends on one.
            if (Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null) { var es = new GameObject("EventSystem"); es.AddComponent<UnityEngine.EventSystems.EventSystem>(); es.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>(); }
            var go = new GameObject("UI"); var canvas = go.AddComponent<Canvas>(); canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            go.layer = 5;
            // UI is laid out for 1600×900 and scaled to the actual screen size.
            var scaler = go.AddComponent<UnityEngine.UI.CanvasScaler>(); scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize; scaler.referenceResolution = new Vector2(1600, 900);
            go.AddComponent<UnityEngine.UI.GraphicRaycaster>();
            return go.AddComponent<HUD>();
        }

        void Update()
        {
            // Nothing happens before the hero exists, before the run starts, or while paused.
            if (!Hero || !Started || Time.timeScale == 0) return;
            // H returns the hero to base from anywhere, including a room, and ignores the portal
            // cooldown.
            if (Input.GetKeyDown(KeyCode.H)) { ReturnBase(); return; }
            // Gates trigger only on the open map and after the one-second cooldown set by the last
            // teleport.
            if (Time.time < portalReady || CurrentRoom >= 0) return;
            // Training gate i leads to room i. Each gate triggers within 48 units, and the first
            // match wins.
            for (int i = 0; i < GameData.TrainingGates.Length; i++) if (Vector2.Distance(Hero.transform.position, GameData.TrainingGates[i]) < 48) { EnterRoom(i); return; }
            if (Vector2.Distance(Hero.transform.position, GameData.FireGate) < 48) { EnterRoom(5); return; }
            if (Vector2.Distance(Hero.transform.position, GameData.WaterGate) < 48) { EnterRoom(6); return; }
            if (Vector2.Distance(Hero.transform.position, GameData.WoodGate) < 48) EnterRoom(7);
        }
        /// <summary>
        /// The Time.time value before which gates are ignored. Each teleport sets it one second
        /// ahead.
        /// </summary>
        float portalReady;
        public void EnterRoom(int room)
        {
            ClearDungeonEnemies();
            // CurrentRoom must be set before UpdateRoomVisuals so the right room is shown. The
            // hero gets 2 seconds of invulnerability on arrival, and the room's enemies are
            // spawned last.
            CurrentRoom = room; UpdateRoomVisuals(); Hero.transform.position = GameData.Rooms[room].entry; Hero.Invulnerable(2); portalReady = Time.time + 1f; RuntimeVisuals.Burst(Hero.transform.position, new Color(.5f, .8f, 1), 90, 50, .65f); RuntimeAudio.Play("portal", .35f, .2f); SpawnRoom(room);
        }
        public void ReturnBase()
        {
            int exitedRoom = CurrentRoom;
            // Only the exited room's enemies are cleared. Leaving from the open map, which is room
            // -1, clears nothing.
            if (exitedRoom >= 0) ClearDungeonEnemies(exitedRoom);
            CurrentRoom = -1; UpdateRoomVisuals(); Hero.transform.position = GameData.Base + new Vector2(-120, -100);
            Hero.Invulnerable(2); portalReady = Time.time + 1; RuntimeVisuals.Burst(Hero.transform.position, Color.white, 80, 40, .65f); RuntimeAudio.Play("portal", .3f, .2f);
        }

        /// <summary>
        /// A room of -1 clears enemies in every dungeon room. Enemies with Room &lt; 0 are always
        /// kept. Iterating from the end keeps the loop valid if Despawn removes the enemy from
        /// Active.
        /// </summary>
        void ClearDungeonEnemies(int room = -1)
        {
            for (int i = EnemyController.Active.Count - 1; i >= 0; i--)
            {
                var enemy = EnemyController.Active[i];
                if (enemy && enemy.Room >= 0 && (room < 0 || enemy.Room == room)) enemy.Despawn();
            }
        }

        void UpdateRoomVisuals() { for (int i = 0; i < roomVisuals.Count; i++) if (roomVisuals[i]) roomVisuals[i].SetActive(i == CurrentRoom); }

        /// <summary>
        /// The open map is the 0–2000 square, and inside a room movement is limited to that room's
        /// bounds.
        /// </summary>
        public Rect MovementBounds() { return CurrentRoom < 0 ? new Rect(0, 0, 2000, 2000) : GameData.Rooms[CurrentRoom].bounds; }

        void SpawnRoom(int room)
        {
            if (room < 5)
            {
                // Before the first wave, CurrentWave is raised to 1 for stat scaling. Rooms 3 and
                // 4 pack enemies tighter, at 38 units instead of 48.
                var data = GameData.Training(room, Mathf.Max(1, Waves.CurrentWave), Difficulty); int count = GameData.TrainingCount(room); int columns = GameData.TrainingColumns(room); float spacing = room >= 3 ? 38 : 48;
                for (int i = 0; i < count; i++)
                {
                    // Centres the grid on the room. For example, 10 enemies in 4 columns at
                    // spacing 48 give 3 rows: x offsets are -72, -24, 24, 72 and y offsets are
                    // -48, 0, 48. The last row fills only its first two columns.
                    int x = i % columns, y = i / columns; Vector2 pos = GameData.Rooms[room].center + new Vector2((x - (columns - 1) * .5f) * spacing, (y - (Mathf.CeilToInt((float)count / columns) - 1) * .5f) * spacing);
                    SpawnEnemy(data, room, pos);
                }
            }
            else SpawnEnemy(GameData.Dragon(room, Difficulty), room, GameData.Rooms[room].center);
        }

        public EnemyController SpawnEnemy(EnemyStats stats, int room, Vector2 position, int wave = 0)
        {
            // The attack animation name is derived from the walk name by replacing "_walk" with
            // "_attack".
            string walk = GameData.EnemySprite(stats.kind); string attack = walk.Replace("_walk", "_attack");
            // Bosses, bone dragons and golems are drawn at 145 units, trolls at 105 and everything
            // else at 82.
            float displaySize = stats.boss || stats.kind == EnemyKind.BoneDragon || stats.kind == EnemyKind.Golem
                ? 145f : stats.kind == EnemyKind.Troll ? 105f : 82f;
            Vector2 displaySizeVec = new Vector2(displaySize, displaySize);
            var obj = RuntimeVisuals.Visual(stats.kind.ToString(), position, displaySizeVec, Color.white, 6, null);
            var anim = obj.AddComponent<ActorAnimator>();
            string dragonPrefix = stats.kind == EnemyKind.FireDragon ? "oga_dragon_3"
                : stats.kind == EnemyKind.WaterDragon ? "oga_dragon_2"
                : stats.kind == EnemyKind.WoodDragon ? "oga_dragon_1" : null;
            // The three elemental dragons use a dedicated dragon animation setup, and all other
            // kinds use walk and attack frames.
            if (dragonPrefix != null) anim.InitializeDragon(dragonPrefix);
            else anim.Initialize(walk, attack);
            var enemy = obj.AddComponent<EnemyController>();
            enemy.Initialize(stats, room, wave);
            return enemy;
        }

        public void EnemyKilled(EnemyController enemy)
        {
            // Every kill gives its gold, 1 honor and its experience, whatever its room.
            Gold += enemy.Stats.gold; Honor += 1; Hero.GainExperience(enemy.Stats.experience); Hud.FloatGold(enemy.Stats.gold);
            // Killing a dragon awards its item (fire heart, water heart or rebirth book) and
            // respawns the dragon 30 seconds later.
            if (enemy.Stats.kind == EnemyKind.FireDragon) { FireHearts += 1; StartCoroutine(RespawnRoom(enemy.Room, 30)); }
            else if (enemy.Stats.kind == EnemyKind.WaterDragon) { WaterHearts += 1; StartCoroutine(RespawnRoom(enemy.Room, 30)); }
            else if (enemy.Stats.kind == EnemyKind.WoodDragon) { RebirthBooks += 1; StartCoroutine(RespawnRoom(enemy.Room, 30)); }
            else if (enemy.Room >= 0 && enemy.Room < 5 && EnemyController.Active.FindAll(e => e && e != enemy && e.Room == enemy.Room).Count == 0) StartCoroutine(RespawnRoom(enemy.Room, 1));
            Waves.NotifyDeath(enemy);
        }
        System.Collections.IEnumerator RespawnRoom(int room, float delay)
        {
            yield return new WaitForSeconds(delay);
            // Spawns only if the hero is still in that room and the room is empty. This avoids
            // stacking on top of the enemies EnterRoom spawns after a revisit.
            if (CurrentRoom == room && !EnemyController.Active.Exists(e => e && e.Room == room)) SpawnRoom(room);
        }

        /// <summary>
        /// All or nothing: gold is deducted only when enough is available. A value of 0 always
        /// succeeds.
        /// </summary>
        public bool SpendGold(int value) { if (Gold < value) return false; Gold -= value; return true; }
        /// <summary>
        /// Accepts the actions "buy", "enhance", "advance" and "enchant". Any other action, or one
        /// that does not fit the item's state, returns false without recalculating stats.
        /// </summary>
        public bool BuyGear(GearType type, string action)
        {
            GearState g = Gear.Find(item => item.type == type); GearSpec spec = EquipmentSystem.Specs[type];
            // Enchanting is limited to tier-2 gear, costs 100000, and picks at random from
            // enchants held neither by this item nor by any other gear. The current enchant is
            // excluded, so a successful roll always changes it.
            if (action == "enchant" && g.owned && g.tier >= 2)
            {
                if (!SpendGold(100000)) return false;
                var available = new List<int>();
                for (int i = 0; i < EquipmentSystem.Enchants.Length; i++)
                {
                    bool used = i == g.enchantIndex;
                    foreach (var other in Gear) if (other != g && other.enchantIndex == i) used = true;
                    if (!used) available.Add(i);
                }
                // Refunds the cost when every enchant is taken.
                if (available.Count == 0) { Gold += 100000; return false; }
                g.enchantIndex = available[Random.Range(0, available.Count)];
                RuntimeAudio.Play("enchant", .3f, .1f);
            }
            else if (action == "buy" && !g.owned) { if (!SpendGold(spec.buyCost)) return false; g.owned = true; }
            else if (action == "enhance" && g.owned && g.tier < 2 && g.level < 10) { int cost = g.tier == 0 ? spec.enhanceCost : spec.lowerEnhanceCost; if (!SpendGold(cost)) return false; g.level += 1; }
            else if (action == "advance" && g.owned && g.tier < 2 && g.level == 10)
            {
                int cost = g.tier == 0 ? spec.advanceCost : spec.middleAdvanceCost;
                // Both gold and the needed heart are checked before either is deducted, so a
                // failed advance spends nothing. Tier 0→1 needs a fire heart, 1→2 a water heart,
                // and the level restarts at 0.
                if (Gold < cost) return false;
                if ((g.tier == 0 && FireHearts < 1) || (g.tier == 1 && WaterHearts < 1)) return false;
                Gold -= cost; if (g.tier == 0) FireHearts -= 1; else WaterHearts -= 1; g.tier += 1; g.level = 0;
            }
            else return false;
            Hero.RecalculateStats(false);
            return true;
        }
        public bool UpgradeBase()
        {
            if (!Home || Home.Level >= 100 || !SpendGold(1000)) return false;
            // Costs 1000 gold, stops at base level 100, and passes a random gain from 10 to 100
            // inclusive (the integer max of Random.Range is exclusive) to the hero.
            int gain = Random.Range(10, 101); Home.Upgrade(); Hero.ApplyRunGrowth(gain, Difficulty); return true;
        }
        public bool BuyHonor(int id)
        {
            // Id 5 costs 3000 honor and every other id costs 1000.
            int cost = id == 5 ? 3000 : 1000; if (Honor < cost) return false;
            // Ids 4 and 5 buy a fire or water heart and can be bought repeatedly.
            if (id == 4) { Honor -= cost; FireHearts += 1; RuntimeAudio.Play("item", .24f, .1f); return true; }
            if (id == 5) { Honor -= cost; WaterHearts += 1; RuntimeAudio.Play("item", .24f, .1f); return true; }
            // Any other id sets the honor skill, which can be bought only once per run, while
            // HonorSkill is still 0.
            if (HonorSkill != 0) return false; Honor -= cost; HonorSkill = id; RuntimeAudio.Play("skill_learn", .25f, .1f); return true;
        }
        public bool LearnTalent(TalentSpec talent)
        {
            // Prerequisites and affordability are left to TalentSystem.CanLearn.
            if (!TalentSystem.CanLearn(talent, LearnedTalents, TalentPoints)) return false;
            TalentPoints -= talent.cost; LearnedTalents.Add(talent.id); Hero.RecalculateStats(false);
            return true;
        }
        public bool HasTalent(string id) { return LearnedTalents.Contains(id); }
        public void CompleteRun()
        {
            // The lasting gain equals the difficulty. On difficulty 3, for example, hp, attack and
            // defense each rise by 3.
            int iterationGain = Difficulty;
            int bonusPoints = GameData.ClearTalentReward(Difficulty);
            // The talent base is reset to 3000 while the earned talent points accumulate.
            Growth = new GrowthSave { hp = Growth.hp + iterationGain, attack = Growth.attack + iterationGain, defense = Growth.defense + iterationGain, clears = Growth.clears + 1, talentPoints = Growth.talentPoints + bonusPoints, talentPointBase = 3000 };
            SaveGrowth();
            Hud.ShowEnd("防守成功\n永久升级成长每项 +" + iterationGain + "\n永久天赋点 +" + bonusPoints);
        }
        // No scene holds the controller and Boot runs once per launch, so the reloaded scene boots again.
        public void Restart() { Time.timeScale = 1; SceneManager.sceneLoaded += BootReloaded; SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex); }
        /// <summary>
        /// Unsubscribes before booting so the handler runs for exactly one scene load.
        /// </summary>
        static void BootReloaded(Scene scene, LoadSceneMode mode) { SceneManager.sceneLoaded -= BootReloaded; Boot(); }
    }

    /// <summary>
    /// Clamps the camera centre so the view stays inside the 0–2000 map. If the object has no
    /// Camera, it falls back to a half-height of 325 and a 16:9 aspect.
    /// </summary>
    public class CameraFollow : MonoBehaviour { public Transform target; void LateUpdate() { if (!target) return; Camera cam = GetComponent<Camera>(); float halfHeight = cam ? cam.orthographicSize : 325, halfWidth = halfHeight * (cam ? cam.aspect : 1.7777778f); transform.position = new Vector3(Mathf.Clamp(target.position.x, halfWidth, 2000 - halfWidth), Mathf.Clamp(target.position.y, halfHeight, 2000 - halfHeight), -10); } }
    [System.Serializable] public struct HeroStats { public int maxHp, maxMp, attack, defense, speed; public float attackRate; public HeroStats(int hp, int mp, int atk, int def, int spd, float aps) { maxHp = hp; maxMp = mp; attack = atk; defense = def; speed = spd; attackRate = aps; } }
    /// <summary>
    /// The constructor parameters come in a different order from the fields. By default the attack
    /// rate is 1, with no boss flag, no regeneration and no crit.
    /// </summary>
    [System.Serializable] public struct EnemyStats { public EnemyKind kind; public int hp, attack, defense, experience, gold; public float speed, range, attackRate, critChance, regenPercent; public bool boss; public EnemyStats(EnemyKind k, int health, float moveSpeed, int atk, int def, int xp, int reward, float attackRange, float aps = 1, bool isBoss = false, float regen = 0, float crit = 0) { kind = k; hp = health; speed = moveSpeed; attack = atk; defense = def; experience = xp; gold = reward; range = attackRange; attackRate = aps; boss = isBoss; regenPercent = regen; critChance = crit; } }
    /// <summary>
    /// Bounds are built as a Rect from x, y, width and height. Entry is where EnterRoom places the
    /// hero, and center is where SpawnRoom places enemies.
    /// </summary>
    [System.Serializable] public struct RoomSpec { public Rect bounds; public Vector2 entry, center; public string title; public RoomSpec(float x, float y, float w, float h, string name, Vector2 spawn, Vector2 middle) { bounds = new Rect(x, y, w, h); title = name; entry = spawn; center = middle; } }
    /// <summary>
    /// An enchantIndex of -1 means no enchant. The constructor sets it again alongside the field
    /// initializer.
    /// </summary>
    [System.Serializable] public class GearState { public GearType type; public bool owned; public int tier, level, enchantIndex = -1; public GearState(GearType value) { type = value; enchantIndex = -1; } }
}
