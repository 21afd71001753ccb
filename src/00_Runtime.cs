/*
 * Drives each enemy on the map and works out the hero's gear bonuses. An enemy must get Initialize
 * before its first Update, because Update reads Stats and the animator that Initialize sets. Each
 * frame, Update regenerates health and redraws the health bar. Unless the enemy is stunned or
 * being pushed, it then walks toward the hero or the base and attacks. A melee attack hits at
 * once, and a ranged one spawns an EnemyAttackProjectile that deals the damage when it arrives.
 * Status effects are stored as end times or coroutines and are read back in Update and TakeDamage.
 * StatBonus sums gear stats, and EquipmentSystem.Total builds them from each gear's tier, level
 * and enchant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DefenseMap {
/// <summary>
/// One component per enemy object, holding its health, status timers and movement state.
/// </summary>
public class EnemyController : MonoBehaviour {
    /// <summary>
    /// Every initialized, living enemy is listed here. Die, Despawn and OnDestroy all remove it,
    /// and removing one that is already gone does nothing.
    /// </summary>
    public static readonly List<EnemyController> Active = new List<EnemyController>();
    /// <summary>
    /// The ...Until fields are absolute Time.time deadlines, so an effect is active while Time.time
    /// is below them. regenCarry keeps the fractional health that regeneration has not yet paid
    /// out.
    /// </summary>
    float nextAttack, stunUntil, slowUntil, shockUntil, accuracyUntil, regenCarry, forcedMoveSpeed;
    Vector2 forcedMoveTarget;
    bool forcedMoving;
    /// <summary>
    /// Both factors start at 1, meaning no miss chance and full speed, until a debuff sets them.
    /// </summary>
    float accuracyFactor = 1f, slowFactor = 1f;
    SpriteRenderer barFill;
    ActorAnimator actor;
    /// <summary>
    /// The coroutine handles are kept so that reapplying an effect stops the running routine before
    /// starting a new one.
    /// </summary>
    Coroutine poisonRoutine, bleedRoutine, burnRoutine;
    public EnemyStats Stats { get; private set; }
    public int Room { get; private set; } public int Wave { get; private set; }
    public int Hp { get; private set; } public int MaxHp { get; private set; } public bool Dead { get; private set; }
    public bool IsBoss => Stats.boss;
    public int PoisonStacks { get; private set; } public bool Bleeding { get; private set; } public bool Burning { get; private set; }
    public bool Shocked => Time.time < shockUntil;

    /// <summary>
    /// Needs an ActorAnimator on the same object. A Room of zero or more confines the enemy to that
    /// room, and a negative Room sends it toward the base.
    /// </summary>
    public void Initialize(EnemyStats value, int room, int wave=0) {
        Stats=value; Room=room; Wave=wave; MaxHp=Hp=value.hp; Active.Add(this);
        actor=GetComponent<ActorAnimator>(); actor.SetMoving(true); BuildHealthBar();
    }
    void BuildHealthBar() {
        var back=RuntimeVisuals.Visual("HP Back", Vector2.zero, new Vector2(60,5), new Color(.18f,.02f,.02f), 30); back.transform.SetParent(transform,false); back.transform.localPosition=new Vector3(0,.62f,0); back.transform.localScale=new Vector3(.62f,.055f,1);
        var fill=RuntimeVisuals.Visual("HP Fill", Vector2.zero, new Vector2(60,5), new Color(.9f,.15f,.12f), 31); fill.transform.SetParent(transform,false); fill.transform.localPosition=new Vector3(0,.62f,0); fill.transform.localScale=new Vector3(.62f,.055f,1); barFill=fill.GetComponent<SpriteRenderer>();
    }
    void Update() {
        // Nothing happens while the enemy is dead, no bootstrap exists or the game is paused, so
        // timers and regeneration freeze with the game.
        if (Dead || !GameBootstrap.Instance || Time.timeScale==0) return;
        // Regeneration builds up fractionally and only whole points are applied. For example,
        // MaxHp 1000, regenPercent .01 and deltaTime .02 add .2 per frame, so one point heals
        // every fifth frame.
        if(Stats.regenPercent>0&&Hp<MaxHp){regenCarry+=MaxHp*Stats.regenPercent*Time.deltaTime;int whole=Mathf.FloorToInt(regenCarry);if(whole>0){regenCarry-=whole;Hp=Mathf.Min(MaxHp,Hp+whole);}}
        UpdateBar();
        // Cleared every frame and set again only on the branch that actually moves, so a standing
        // enemy stops its walk animation.
        actor.SetMoving(false);
        // Forced movement and stun skip the chasing and attacking, but regeneration and the bar
        // above still run.
        if (UpdateForcedMovement() || Time.time<stunUntil) return;
        var g=GameBootstrap.Instance; var h=g.Hero;
        bool playerInBossRoom=h&&h.IsAlive&&g.CurrentRoom==Room;
        // A room enemy acts only while a living hero is in its room. Otherwise it targets the hero
        // when CurrentRoom equals its Room, and GameData.Base if not.
        Vector2 target; if(Room>=0){if(!playerInBossRoom)return;target=h.transform.position;} else target=playerInBossRoom?(Vector2)h.transform.position:GameData.Base;
        // Reach is padded by 28 against the hero and 70 against the base. For example, a range of
        // 40 stops 68 units from the hero.
        var difference=target-(Vector2)transform.position; float dist=difference.magnitude; float range=Stats.range+(playerInBossRoom?28:70); actor.Face(difference);
        // Speed is scaled by slowFactor only until slowUntil. A room enemy is then held 18 units
        // inside its room's bounds.
        if (dist>range) { actor.SetMoving(true);float factor=Time.time<slowUntil?slowFactor:1f; transform.position+=(Vector3)(difference.normalized*Stats.speed*factor*Time.deltaTime); if(Room>=0){var b=GameData.Rooms[Room].bounds;transform.position=new Vector3(Mathf.Clamp(transform.position.x,b.xMin+18,b.xMax-18),Mathf.Clamp(transform.position.y,b.yMin+18,b.yMax-18));} }
        else if (Time.time>=nextAttack) { nextAttack=Time.time+1/Mathf.Max(.1f,Stats.attackRate);
            actor.PlayAttack(.45f); RuntimeAudio.Play("enemy",.08f,.045f);
            Color beamColor=Stats.kind==EnemyKind.WaterDragon?Color.cyan:Stats.kind==EnemyKind.FireDragon?new Color(1,.22f,.03f):Stats.kind==EnemyKind.WoodDragon?new Color(.3f,1,.35f):new Color(1,.3f,.2f);
            // An attack counts as ranged for the Ranged and Druid kinds, or for any enemy with
            // range 80 or more.
            bool rangedAttack=Stats.kind==EnemyKind.Ranged||Stats.kind==EnemyKind.Druid||Stats.range>=80;
            // A miss is possible only while the accuracy debuff lasts. With accuracyFactor .9,
            // about one attack in ten misses.
            bool miss=Time.time<accuracyUntil&&UnityEngine.Random.value>accuracyFactor;
            var bullet=RuntimeVisuals.EnemyStrike(transform.position,target,beamColor,rangedAttack);
            // A ranged attack that produced a visual hands its damage and miss result to the
            // projectile. If EnemyStrike returns nothing, the hit is resolved at once below.
            if(rangedAttack&&bullet){bullet.AddComponent<EnemyAttackProjectile>().Setup(playerInBossRoom?h:null,playerInBossRoom?null:g.Home,Stats.attack,Stats.critChance,beamColor,miss);}
            else if(miss) g.Hud.FloatText(transform.position,"未命中",Color.gray);
            else if(playerInBossRoom) h.TakeDamage(Stats.attack,Stats.critChance); else g.Home.TakeDamage(Stats.attack); }
    }
    void UpdateBar() {
        // The fill shrinks and shifts left by the same amount, so its left edge stays at -.31. At
        // half health, the width is .31 and the offset is -.155.
        if(!barFill)return;float ratio=Mathf.Clamp01(Hp/(float)MaxHp);barFill.transform.localScale=new Vector3(.62f*ratio,.055f,1);barFill.transform.localPosition=new Vector3(-0.31f*(1-ratio),.62f,0);
    }
    /// <summary>
    /// Returns the damage dealt, or 0 if the enemy is already dead.
    /// </summary>
    public int TakeDamage(float raw, bool critical=false, bool ignoreDefense=false,float armorPenetration=0) {
        // Bleeding cuts defense by 10%, and armor penetration, clamped to 0..1, then removes its
        // share. For example, defense 50 while bleeding becomes 45, and with .2 penetration it
        // becomes 36, so a raw hit of 100 deals 64.
        if(Dead)return 0;float defense=Stats.defense*(Bleeding?.9f:1f);
        defense*=1-Mathf.Clamp01(armorPenetration);
        // Every hit deals at least 1 damage, however high the defense.
        int damage=Mathf.Max(1,Mathf.FloorToInt(raw-(ignoreDefense?0:defense))); Hp-=damage; RuntimeAudio.Play("hit",.06f,.025f);
        GameBootstrap.Instance.Hud.FloatDamage(transform.position,damage,critical); if(Hp<=0)Die(); return damage;
    }
    void Die() {
        // The Dead flag stops a second death from re-running the kill handlers. Boss music stops
        // only for a boss with a negative Room.
        if(Dead)return; Dead=true; if(Stats.boss&&Room<0)RuntimeAudio.StopBossMusic();GameBootstrap.Instance.Hero.OnEnemyKilled(this);
        GameBootstrap.Instance.EnemyKilled(this);
        RuntimeAudio.Play("hit",.16f,.035f);
        // Bosses leave a 125 splat, bone dragons and trolls 85, and all other enemies 62.
        float splatSize=Stats.boss?125f:(Stats.kind==EnemyKind.BoneDragon||Stats.kind==EnemyKind.Troll?85f:62f);
        RuntimeVisuals.BloodDeath(transform.position,splatSize,Stats.boss);
        Active.Remove(this);Destroy(gameObject);
    }
    /// <summary>
    /// A shorter stun never cuts an active one short. The end time is whichever is later.
    /// </summary>
    public void Stun(float seconds){stunUntil=Mathf.Max(stunUntil,Time.time+seconds);GameBootstrap.Instance.Hud.FloatText(transform.position,"眩晕",Color.yellow);RuntimeAudio.Play("stun",.16f,.15f);}
    /// <summary>
    /// Overlapping slows keep the strongest factor and the latest end time. A slow after the last
    /// one has run out takes its own factor.
    /// </summary>
    public void Slow(float factor,float seconds){slowFactor=Time.time<slowUntil?Mathf.Min(slowFactor,factor):factor;slowUntil=Mathf.Max(slowUntil,Time.time+seconds);GameBootstrap.Instance.Hud.FloatText(transform.position,"减速",Color.cyan);RuntimeAudio.Play("slow",.14f,.2f);}
    /// <summary>
    /// Moves the enemy toward center through forced movement, which pauses its AI until it arrives.
    /// </summary>
    public void Pull(Vector2 center, float speed = 1000f){BeginForcedMovement(center,speed);}
    public void PullStep(Vector2 center,float distance){BeginForcedMovement(center,1000f);}
    /// <summary>
    /// A near-zero direction or a distance of zero or less does nothing. Otherwise the push target
    /// is the current position plus distance along the normalized direction.
    /// </summary>
    public void Knockback(Vector2 direction,float distance,float speed=1000f){ if(direction.sqrMagnitude<.0001f||distance<=0)return; BeginForcedMovement((Vector2)transform.position+direction.normalized*distance,speed);}
    /// <summary>
    /// A new call replaces any forced move in progress. The target is kept inside the room, and the
    /// speed is at least 1.
    /// </summary>
    void BeginForcedMovement(Vector2 target,float speed){forcedMoveTarget=ClampToRoom(target);forcedMoveSpeed=Mathf.Max(1,speed);forcedMoving=true;}
    /// <summary>
    /// Returns true for every frame of a forced move, which makes Update skip chasing and
    /// attacking. The move ends once the enemy is within .1 units of the target.
    /// </summary>
    bool UpdateForcedMovement(){
        if(!forcedMoving)return false;
        transform.position=Vector2.MoveTowards(transform.position,forcedMoveTarget,forcedMoveSpeed*Time.deltaTime);transform.position=ClampToRoom(transform.position);
        if(Vector2.SqrMagnitude((Vector2)transform.position-forcedMoveTarget)<.01f)forcedMoving=false;
        return true;
    }
    /// <summary>
    /// Uses the same 18-unit inset as the chase clamp in Update. Enemies with a negative Room are
    /// not clamped.
    /// </summary>
    Vector2 ClampToRoom(Vector2 point){if(Room<0)return point;var bounds=GameData.Rooms[Room].bounds;return new Vector2(Mathf.Clamp(point.x,bounds.xMin+18,bounds.xMax-18),Mathf.Clamp(point.y,bounds.yMin+18,bounds.yMax-18));}
    /// <summary>
    /// The shock end time only ever moves later, and Shocked reads it.
    /// </summary>
    public void ApplyShock(float seconds) {
        shockUntil=Mathf.Max(shockUntil,Time.time+seconds);GameBootstrap.Instance.Hud.FloatText(transform.position,"感电",new Color(.3f,.82f,1));RuntimeAudio.Play("shock",.18f,.18f);
    }
    /// <summary>
    /// The factor is always .9 here, so a new call only extends how long the debuff lasts.
    /// </summary>
    public void WeakenAccuracy(float seconds){accuracyFactor=.9f;accuracyUntil=Mathf.Max(accuracyUntil,Time.time+seconds);GameBootstrap.Instance.Hud.FloatText(transform.position,"命中率降低",Color.gray);}
    /// <summary>
    /// Stacks are capped at 10. Reapplying restarts the timer with the new damage, and every .3 s a
    /// tick deals damage times the current stacks. For example, 5 damage at 3 stacks hits for 15
    /// before defense, and the stacks reset to 0 when the timer runs out.
    /// </summary>
    public void ApplyPoison(float damage, float seconds, int addStacks=1){PoisonStacks=Mathf.Min(10,PoisonStacks+addStacks);if(poisonRoutine!=null)StopCoroutine(poisonRoutine);poisonRoutine=StartCoroutine(PoisonRoutine(damage,seconds));GameBootstrap.Instance.Hud.FloatText(transform.position,"中毒",new Color(.35f,1,.25f));RuntimeAudio.Play("poison",.15f,.18f);}    IEnumerator PoisonRoutine(float damage,float seconds){float end=Time.time+seconds;while(this&&Time.time<end){yield return new WaitForSeconds(.3f);if(this)TakeDamage(damage*PoisonStacks);}PoisonStacks=0;}
    public void ApplyBleed(float damage,float seconds){if(bleedRoutine!=null)StopCoroutine(bleedRoutine);bleedRoutine=StartCoroutine(BleedRoutine(damage,seconds));GameBootstrap.Instance.Hud.FloatText(transform.position,"流血",new Color(1,.2f,.2f));RuntimeAudio.Play("bleed",.16f,.18f);}
    /// <summary>
    /// While this routine runs, Bleeding lowers defense in TakeDamage, including for its own .5 s
    /// ticks.
    /// </summary>
    IEnumerator BleedRoutine(float damage,float seconds){Bleeding=true;float end=Time.time+seconds;while(this&&Time.time<end){yield return new WaitForSeconds(.5f);if(this)TakeDamage(damage);}Bleeding=false;}
    public void ApplyBurn(float damage,float seconds){if(burnRoutine!=null)StopCoroutine(burnRoutine);burnRoutine=StartCoroutine(BurnRoutine(damage,seconds));GameBootstrap.Instance.Hud.FloatText(transform.position,"燃烧",new Color(1,.35f,.1f));RuntimeAudio.Play("burn",.17f,.18f);}
    /// <summary>
    /// Burn ticks once per second until its time runs out, and the Burning flag covers that whole
    /// span.
    /// </summary>
    IEnumerator BurnRoutine(float damage,float seconds){Burning=true;float end=Time.time+seconds;while(this&&Time.time<end){yield return new WaitForSeconds(1);if(this)TakeDamage(damage);}Burning=false;}
    /// <summary>
    /// Removes the enemy without the kill handlers, audio or splat that Die runs.
    /// </summary>
    public void Despawn(){if(Dead)return;Dead=true;Active.Remove(this);Destroy(gameObject);}        
    /// <summary>
    /// Also catches enemies destroyed by other means, so Active never keeps a destroyed object.
    /// </summary>
    void OnDestroy() { Active.Remove(this); }
}
/// <summary>
/// A homing shot that applies an enemy's ranged hit when it reaches its target.
/// </summary>
public class EnemyAttackProjectile : MonoBehaviour {
    HeroController hero; BaseController home; float damage,critChance,spawnTime; Color color; bool missed;
    const float Speed=500f;
    /// <summary>
    /// The caller passes either the hero or the base, with the other left null.
    /// </summary>
    public void Setup(HeroController heroTarget,BaseController homeTarget,float attack,float criticalChance,Color tint,bool shouldMiss){hero=heroTarget;home=homeTarget;damage=attack;critChance=criticalChance;color=tint;missed=shouldMiss;spawnTime=Time.time;}
    /// <summary>
    /// Gives up after 2.5 s. It homes on a living hero, otherwise on the base, otherwise on its own
    /// position, which makes it impact at once. It impacts within 12 units, since 144 is 12
    /// squared.
    /// </summary>
    void Update(){if(Time.timeScale==0)return;if(Time.time-spawnTime>2.5f){Destroy(gameObject);return;}var target=hero&&hero.IsAlive?(Vector2)hero.transform.position:(home?(Vector2)home.transform.position:(Vector2)transform.position);var difference=target-(Vector2)transform.position;if(difference.sqrMagnitude<=144){Impact();return;}transform.right=difference.normalized;transform.position=Vector2.MoveTowards(transform.position,target,Speed*Time.deltaTime);}
    /// <summary>
    /// A miss still shows the burst. Damage goes to the hero if still alive, otherwise to the base
    /// if one was set.
    /// </summary>
    void Impact(){RuntimeVisuals.Burst(transform.position,color,38,20,.28f);RuntimeAudio.Play("hit",.08f,.04f);if(missed)GameBootstrap.Instance.Hud.FloatText(transform.position,"未命中",Color.gray);else if(hero&&hero.IsAlive)hero.TakeDamage(damage,critChance);else if(home)home.TakeDamage(damage);Destroy(gameObject);}
}

/// <summary>
/// Most fields add up, but each proc pair keeps the chance and amount from whichever side has the
/// higher chance, with ties keeping the left. For example, heal 3/500 plus heal 5/500 gives 5/500.
/// </summary>
public struct StatBonus { public int attack,defense,speed; public float attackSpeed,lifeSteal,critChance,critDamage,extraDamage,damageReduction,attackPercent,defensePercent,maxHpPercent;public float armorPen,skillDamage;public int healProcChance,healProcAmount,mpProcChance,mpProcAmount,enemySlowChance,enemyAccuracyChance;public static StatBonus operator +(StatBonus a,StatBonus b){a.attack+=b.attack;a.defense+=b.defense;a.speed+=b.speed;a.attackSpeed+=b.attackSpeed;a.lifeSteal+=b.lifeSteal;a.critChance+=b.critChance;a.critDamage+=b.critDamage;a.extraDamage+=b.extraDamage;a.damageReduction+=b.damageReduction;a.attackPercent+=b.attackPercent;a.defensePercent+=b.defensePercent;a.maxHpPercent+=b.maxHpPercent;a.armorPen+=b.armorPen;a.skillDamage+=b.skillDamage;if(b.healProcChance>a.healProcChance){a.healProcChance=b.healProcChance;a.healProcAmount=b.healProcAmount;}if(b.mpProcChance>a.mpProcChance){a.mpProcChance=b.mpProcChance;a.mpProcAmount=b.mpProcAmount;}a.enemySlowChance+=b.enemySlowChance;a.enemyAccuracyChance+=b.enemyAccuracyChance;return a;}
 /// <summary>
 /// Multiplies every field except the two proc amounts, so repeated enhancements raise proc chances
 /// but not the amount healed or restored.
 /// </summary>
 public static StatBonus operator *(StatBonus a,int value)
   {a.attack*=value;a.defense*=value;a.speed*=value;a.attackSpeed*=value;a.lifeSteal*=value;a.critChance*=value;a.critDamage*=value;a.extraDamage*=value;a.damageReduction*=value;a.attackPercent*=value;a.defensePercent*=value;a.maxHpPercent*=value;a.armorPen*=value;a.skillDamage*=value;a.healProcChance*=value;a.mpProcChance*=value;a.enemySlowChance*=value;a.enemyAccuracyChance*=value;return a;}}
 /// <summary>
 /// Prices and stat bonuses for one gear type at each upgrade stage.
 /// </summary>
 public class GearSpec { public string title; public int buyCost,enhanceCost,advanceCost,lowerEnhanceCost,middleAdvanceCost; public StatBonus buy,enhance,advance,lowerEnhance; }
public class EnchantSpec { public string name; public StatBonus bonus; public EnchantSpec(string n,StatBonus b){name=n;bonus=b;}}
public static class EquipmentSystem {
  /// <summary>
  /// The ten gear types in a fixed order.
  /// </summary>
  public static readonly GearType[] Order={GearType.Weapon,GearType.Armor,GearType.Necklace,GearType.Ring,GearType.Bow,GearType.Mask,GearType.Shoes,GearType.Gloves,GearType.Bracelet,GearType.Cloak};
  public const int EnchantCost=100000;
  /// <summary>
  /// Total looks up an enchant by its index in this array. An index outside it counts as no
  /// enchant.
  /// </summary>
  public static readonly EnchantSpec[] Enchants={new EnchantSpec("攻击力 +10%",new StatBonus{attackPercent=.1f}),new EnchantSpec("暴击伤害 +10%",new StatBonus{critDamage=.1f}),new EnchantSpec("暴击率 +10%",new StatBonus{critChance=.1f}),new EnchantSpec("无视护甲 +10%",new StatBonus{armorPen=.1f}),new EnchantSpec("攻速 +10%",new StatBonus{attackSpeed=.1f}),new EnchantSpec("技能伤害 +10%",new StatBonus{skillDamage=.1f}),new EnchantSpec("移速 +30",new StatBonus{speed=30}),new EnchantSpec("防御力 +10%",new StatBonus{defensePercent=.1f}),new EnchantSpec("生命值 +10%",new StatBonus{maxHpPercent=.1f}),new EnchantSpec("攻击时5%回复500生命",new StatBonus{healProcChance=5,healProcAmount=500}),new EnchantSpec("攻击时4%回复500生命",new StatBonus{healProcChance=4,healProcAmount=500}),new EnchantSpec("攻击时3%回复500生命",new StatBonus{healProcChance=3,healProcAmount=500}),new EnchantSpec("攻击时3%回复100魔力",new StatBonus{mpProcChance=3,mpProcAmount=100}),new EnchantSpec("攻击时2%回复100魔力",new StatBonus{mpProcChance=2,mpProcAmount=100}),new EnchantSpec("攻击时1%回复100魔力",new StatBonus{mpProcChance=1,mpProcAmount=100}),new EnchantSpec("暴击时2%使敌人攻速-10%",new StatBonus{enemySlowChance=2}),new EnchantSpec("暴击时2%使敌人命中率-10%",new StatBonus{enemyAccuracyChance=2})};
  /// <summary>
  /// Total indexes this table directly, so every GearType that appears in a gear state needs an
  /// entry.
  /// </summary>
  public static readonly Dictionary<GearType,GearSpec> Specs=new Dictionary<GearType, GearSpec>{
    {GearType.Weapon,new GearSpec{title="武器",buyCost=100,enhanceCost=100,advanceCost=1000,lowerEnhanceCost=1000,middleAdvanceCost=10000,buy=new StatBonus{attack=100},enhance=new StatBonus{attack=10},advance=new StatBonus{attack=50},lowerEnhance=new StatBonus{attack=30}}},
    {GearType.Armor,new GearSpec{title="防具",buyCost=100,enhanceCost=100,advanceCost=1000,lowerEnhanceCost=1000,middleAdvanceCost=10000,buy=new StatBonus{defense=90},enhance=new StatBonus{defense=9},advance=new StatBonus{defense=75},lowerEnhance=new StatBonus{defense=30}}},
    {GearType.Necklace,new GearSpec{title="项链",buyCost=200,enhanceCost=200,advanceCost=2000,lowerEnhanceCost=2000,middleAdvanceCost=20000,buy=new StatBonus{attack=50,defense=20},enhance=new StatBonus{attack=5,defense=2},advance=new StatBonus{attack=75,defense=50},lowerEnhance=new StatBonus{attack=20,defense=10}}},
    {GearType.Ring,new GearSpec{title="戒指",buyCost=200,enhanceCost=200,advanceCost=2000,lowerEnhanceCost=2000,middleAdvanceCost=20000,buy=new StatBonus{attack=30,extraDamage=.01f},enhance=new StatBonus{attack=3,extraDamage=.001f},advance=new StatBonus{attack=25,extraDamage=.005f},lowerEnhance=new StatBonus{attack=10,extraDamage=.003f}}},
    {GearType.Bow,new GearSpec{title="弓",buyCost=100,enhanceCost=100,advanceCost=1000,lowerEnhanceCost=1000,middleAdvanceCost=10000,buy=new StatBonus{attackSpeed=.3f},enhance=new StatBonus{attackSpeed=.03f},advance=new StatBonus{attackSpeed=.25f},lowerEnhance=new StatBonus{attackSpeed=.1f}}},
    {GearType.Mask,new GearSpec{title="面具",buyCost=1000,enhanceCost=300,advanceCost=3000,lowerEnhanceCost=3000,middleAdvanceCost=30000,buy=new StatBonus{lifeSteal=.01f},enhance=new StatBonus{lifeSteal=.001f},advance=new StatBonus{lifeSteal=.005f},lowerEnhance=new StatBonus{lifeSteal=.003f}}},
    {GearType.Shoes,new GearSpec{title="鞋",buyCost=1000,enhanceCost=300,advanceCost=3000,lowerEnhanceCost=3000,middleAdvanceCost=30000,buy=new StatBonus{speed=30},enhance=new StatBonus{speed=3},advance=new StatBonus{speed=25},lowerEnhance=new StatBonus{speed=10}}},
    {GearType.Gloves,new GearSpec{title="手套",buyCost=100,enhanceCost=100,advanceCost=1000,lowerEnhanceCost=1000,middleAdvanceCost=10000,buy=new StatBonus{critChance=.1f},enhance=new StatBonus{critChance=.01f},advance=new StatBonus{critChance=.05f},lowerEnhance=new StatBonus{critChance=.03f}}},
    {GearType.Bracelet,new GearSpec{title="手镯",buyCost=300,enhanceCost=300,advanceCost=3000,lowerEnhanceCost=3000,middleAdvanceCost=30000,buy=new StatBonus{defense=30,damageReduction=.01f},enhance=new StatBonus{defense=3,damageReduction=.001f},advance=new StatBonus{defense=25,damageReduction=.005f},lowerEnhance=new StatBonus{defense=10,damageReduction=.003f}}},
    {GearType.Cloak,new GearSpec{title="斗篷",buyCost=100,enhanceCost=100,advanceCost=1000,lowerEnhanceCost=1000,middleAdvanceCost=10000,buy=new StatBonus{critDamage=.1f},enhance=new StatBonus{critDamage=.01f},advance=new StatBonus{critDamage=.05f},lowerEnhance=new StatBonus{critDamage=.03f}}}};
  /// <summary>
  /// Unowned gear is skipped. Tier 0 gives buy plus enhance times level. Tier 1 gives enhance at a
  /// full 10 levels, plus advance, plus lowerEnhance times level. Tier 2 and above also count
  /// lowerEnhance as a full 10. For example, a tier 1 weapon at level 4 gives 100 + 100 + 50 + 120
  /// = 370 attack.
  /// </summary>
  public static StatBonus Total(IEnumerable<GearState> states){var total=new StatBonus();foreach(var state in states){if(!state.owned)continue;var spec=Specs[state.type];total+=spec.buy;int enhance=state.tier>0?10:state.level;total+=spec.enhance*enhance;if(state.tier>0)total+=spec.advance;int lower=state.tier>1?10:state.tier==1?state.level:0;total+=spec.lowerEnhance*lower;if(state.enchantIndex>=0&&state.enchantIndex<Enchants.Length)total+=Enchants[state.enchantIndex].bonus;}return total;}
  /// <summary>
  /// Tier 0 and tier 1 have their own names, and every other value, negatives included, gets the
  /// third name.
  /// </summary>
  public static string TierName(int tier){return tier==1?"下级":tier==0?"新手":"中级";}
}
}
