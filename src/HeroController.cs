/*
 * Drives the player hero: it derives stats, moves, auto-attacks, casts four class skills, resolves
 * hits and handles death, respawn, levelling and rebirth. Stats are rebuilt by RecalculateStats
 * from class base values, level growth, run growth, gear and talents, so every change to those
 * inputs or to temporary buffs must be followed by a call to it. Update runs each frame: respawn
 * countdown, cooldowns, regen, movement, an automatic basic attack on the nearest enemy in the
 * current room, keys 1 to 4 to cast skills and R to rebirth. Basic and skill damage passes through
 * Hit, which applies talent modifiers, crits and life steal and then rolls enchant and talent
 * procs. Initialize must run before Update, since it fetches the animator that movement and
 * attacks use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DefenseMap
{
public class HeroController : MonoBehaviour
{
    public HeroClass Class { get; private set; }
    public int Level { get; private set; } = 1;
    public int Experience { get; private set; }
    public int NeededExperience { get; private set; } = 100;
    public int MaxHp { get; private set; }
    public int Hp { get; private set; }
    public int MaxMp { get; private set; }
    public int Mp { get; private set; }
    public int Attack { get; private set; }
    public int Defense { get; private set; }
    public int Speed { get; private set; }
    public float AttackRate { get; private set; }
    public float CritChance { get; private set; }
    public float CritDamage { get; private set; } = 2f;
    public float LifeSteal { get; private set; }
    public float ExtraDamage { get; private set; }
    public float DamageReduction { get; private set; }
    public float ArmorPenetration { get; private set; }
    public float SkillDamageBonus { get; private set; }
    public int EnchantHealChance { get; private set; }
    public int EnchantHealAmount { get; private set; }
    public int EnchantMpChance { get; private set; }
    public int EnchantMpAmount { get; private set; }
    public int EnchantEnemySlowChance { get; private set; }
    public int EnchantEnemyAccuracyChance { get; private set; }
    public int SkillPoints { get; private set; } = 1;
    /// <summary>
    /// Alive means deadUntil is zero or less; Die sets it to a future unscaled time and Respawn
    /// sets it back to zero.
    /// </summary>
    public bool IsAlive => deadUntil <= 0f;
    public float RespawnRemaining => deadUntil > 0f ? Mathf.Max(0,deadUntil-Time.unscaledTime) : 0f;
    /// <summary>
    /// Swordsmen strike at melee radius 100; every other class picks targets up to 300 away.
    /// </summary>
    public float AttackRange => Class == HeroClass.Swordsman ? 100f : 300f;
    /// <summary>
    /// Returns the same array the class writes to, not a copy, so callers see later changes and
    /// writes through it change skill levels directly.
    /// </summary>
    public int[] SkillLevels => skills;
    /// <summary>
    /// Indexes 0 to 3 match keys 1 to 4; for the Swordsman, index 2 is the passive Tenacity, which
    /// Cast never triggers.
    /// </summary>
    readonly int[] skills = new int[4];
    readonly float[] cooldowns = new float[4];
    /// <summary>
    /// The level fields grow in GainExperience, the run fields in ApplyRunGrowth and the temporary
    /// attack buffs; Rebirth zeroes all six.
    /// </summary>
    int levelHp, levelAttack, levelDefense, runHp, runAttack, runDefense;
    int critStreak, betaStacks;
    /// <summary>
    /// Every timer here except deadUntil is compared with scaled Time.time; deadUntil uses unscaled
    /// time so it counts down during a pause.
    /// </summary>
    float nextBasic, deadUntil, invulnerableUntil, buffUntil, channelUntil, betaUntil;
    /// <summary>
    /// Holds fractional regen between frames, so small per-frame amounts still add up to whole
    /// points.
    /// </summary>
    float hpRegenCarry, mpRegenCarry;
    /// <summary>
    /// Keyed by buff source; a second entry, the source plus "#active", marks that a
    /// TempAttackSpeed coroutine is already running for that source.
    /// </summary>
    readonly Dictionary<string,float> attackSpeedBuffUntil=new Dictionary<string,float>();
    float temporaryAttackSpeedBonus;
    /// <summary>
    /// Fallback aim when there is no target or the cursor sits on the hero.
    /// </summary>
    Vector2 lastDirection=Vector2.down;
    bool tenacityAudioActive;
    ActorAnimator actor;

    public void Initialize(HeroClass value)
    {
        Class=value;
        actor=GetComponent<ActorAnimator>();
        RecalculateStats(true);
    }
    public void RecalculateStats(bool fullHeal)
    {
        // Gear and static talent bonuses are summed into one StatBonus, so each stat below reads
        // the combined value.
        HeroStats b=GameData.Hero(Class); StatBonus g=EquipmentSystem.Total(GameBootstrap.Instance.Gear); StatBonus t=TalentSystem.StaticBonus(GameBootstrap.Instance.LearnedTalents); StatBonus all=g+t;
        int prevHp=Hp,prevMp=Mp;
        // Example: base 1000, levelHp 300, runHp 0 and maxHpPercent 0.1 give floor(1300 * 1.1) =
        // 1430.
        MaxHp=Mathf.FloorToInt((b.maxHp+levelHp+runHp)*(1+all.maxHpPercent));
        // Max MP comes only from the class base; level, gear and talents do not change it.
        MaxMp=b.maxMp;
        float atkBase=b.attack+levelAttack;
        // Percent bonuses scale only base plus level attack; runAttack and flat gear attack are
        // added after the multiplier, so temporary flat buffs are not scaled.
        Attack=Mathf.FloorToInt(atkBase*(1+TalentSystem.AttackPercent(GameBootstrap.Instance.LearnedTalents)+all.attackPercent)+runAttack+all.attack);
        Defense=Mathf.FloorToInt((b.defense+levelDefense+runDefense+all.defense)*(1+all.defensePercent));
        Speed=Mathf.FloorToInt(b.speed+all.speed);
        // Attack rate is attacks per second and never drops below 0.1, because BasicAttack divides
        // 1 by it.
        AttackRate=Mathf.Max(.1f,b.attackRate*(1+all.attackSpeed+temporaryAttackSpeedBonus));
        CritChance=Mathf.Max(0,all.critChance);CritDamage=2+all.critDamage;LifeSteal=all.lifeSteal;ExtraDamage=all.extraDamage;DamageReduction=all.damageReduction;
        ArmorPenetration=all.armorPen;SkillDamageBonus=all.skillDamage;EnchantHealChance=all.healProcChance;EnchantHealAmount=all.healProcAmount;EnchantMpChance=all.mpProcChance;EnchantMpAmount=all.mpProcAmount;EnchantEnemySlowChance=all.enemySlowChance;EnchantEnemyAccuracyChance=all.enemyAccuracyChance;
        // Without a full heal, the old HP and MP are kept but clamped into the new maximums, so
        // losing max HP also lowers current HP.
        Hp=fullHeal?MaxHp:Mathf.Clamp(prevHp,0,MaxHp); Mp=fullHeal?MaxMp:Mathf.Clamp(prevMp,0,MaxMp);
    }
    /// <summary>
    /// Each difficulty step adds 100 HP, 10 attack and 3 defense, scaled by percent; for example,
    /// percent 50 at difficulty 2 adds 100, 10 and 3. HP is then refilled but MP is not.
    /// </summary>
    public void ApplyRunGrowth(int percent,int difficulty){runHp+=Mathf.FloorToInt(100*difficulty*percent/100f);runAttack+=Mathf.FloorToInt(10*difficulty*percent/100f);runDefense+=Mathf.FloorToInt(3*difficulty*percent/100f);RecalculateStats(false);Hp=MaxHp;}
    void Update()
    {
        if(!GameBootstrap.Instance.Started)return;
        // The death check comes before the timeScale check, so a dead hero still respawns while
        // the game is paused.
        if(deadUntil>0)
        {
            if(Time.unscaledTime>=deadUntil)Respawn();
            return;
        }
        if(Time.timeScale==0)return;
        // Cooldowns run on scaled time, so they freeze during a pause.
        for(int i=0;i<4;i++)cooldowns[i]=Mathf.Max(0,cooldowns[i]-Time.deltaTime);
        // Regen is 2% of max per second; with MaxHp 1000 that is 20 per second, about 0.33 per
        // frame at 60 fps, added as whole points once the carry reaches 1.
        hpRegenCarry+=MaxHp*.02f*Time.deltaTime;mpRegenCarry+=MaxMp*.02f*Time.deltaTime;int hpr=Mathf.FloorToInt(hpRegenCarry),mpr=Mathf.FloorToInt(mpRegenCarry);
        if(hpr>0){Hp=Mathf.Min(MaxHp,Hp+hpr);hpRegenCarry-=hpr;}
        if(mpr>0){Mp=Mathf.Min(MaxMp,Mp+mpr);mpRegenCarry-=mpr;}
        bool tenacityActive=Class==HeroClass.Swordsman&&skills[2]>0&&Hp<MaxHp*.5f;
        // The sound plays only on the frame Tenacity becomes active, not every frame it stays
        // active.
        if(tenacityActive&&!tenacityAudioActive)RuntimeAudio.Play("tenacity",.3f,.8f);
        tenacityAudioActive=tenacityActive;
        Move();
        // When no enemy is in range, BasicAttack returns without setting nextBasic, so it retries
        // on the next frame.
        if(Time.time>=nextBasic&&Time.time>=channelUntil)BasicAttack();
        if(Input.GetKeyDown(KeyCode.Alpha1))Cast(0);if(Input.GetKeyDown(KeyCode.Alpha2))Cast(1);if(Input.GetKeyDown(KeyCode.Alpha3))Cast(2);if(Input.GetKeyDown(KeyCode.Alpha4))Cast(3);
        if(Input.GetKeyDown(KeyCode.R))Rebirth();
    }
    void Move()
    {
        // While FlameBurst channels, the hero cannot move.
        if(Time.time<channelUntil){actor.SetMoving(false);return;}
        Vector2 d=new Vector2(Input.GetAxisRaw("Horizontal"),Input.GetAxisRaw("Vertical")).normalized;actor.SetMoving(d.sqrMagnitude>.01f);if(d.sqrMagnitude>.01f){lastDirection=d;actor.Face(d);}
        // The Swordsman's assault buff adds a flat 50 to speed while buffUntil lasts.
        transform.position+=(Vector3)(d*(Speed+(Time.time<buffUntil?50:0))*Time.deltaTime);
        Rect bounds=GameBootstrap.Instance.MovementBounds();
        // Keeps the hero 20 units inside each edge of the movement bounds.
        transform.position=new Vector3(Mathf.Clamp(transform.position.x,bounds.xMin+20,bounds.xMax-20),Mathf.Clamp(transform.position.y,bounds.yMin+20,bounds.yMax-20));
    }
    Vector2 CursorWorld(){return Camera.main.ScreenToWorldPoint(Input.mousePosition);}
    /// <summary>
    /// Pulls the cursor point back onto a circle of the given radius around the hero when it lies
    /// farther away.
    /// </summary>
    Vector2 LimitedCursor(float range){Vector2 cursor=CursorWorld();Vector2 diff=cursor-(Vector2)transform.position;if(diff.magnitude>range)cursor=(Vector2)transform.position+diff.normalized*range;return cursor;}
    List<EnemyController> Enemies(Vector2 center,float radius)
    {
        List<EnemyController> result=new List<EnemyController>();int room=GameBootstrap.Instance.CurrentRoom;
        // Only live enemies in the current room count; the radius is inclusive.
        foreach(EnemyController e in EnemyController.Active)if(e&&!e.Dead&&e.Room==room&&Vector2.Distance(center,e.transform.position)<=radius)result.Add(e);
        return result;
    }
    EnemyController Nearest(float range)
    {
        // The distance test is strict, so an enemy exactly at range is not chosen; null means none
        // was found.
        EnemyController best=null;float bestDistance=range;int room=GameBootstrap.Instance.CurrentRoom;
        foreach(EnemyController e in EnemyController.Active)if(e&&!e.Dead&&e.Room==room){float d=Vector2.Distance(transform.position,e.transform.position);if(d<bestDistance){bestDistance=d;best=e;}}
        return best;
    }
    /// <summary>
    /// The base for percent bonuses is class attack plus level attack only, without gear, talents
    /// or run growth.
    /// </summary>
    float BaseAttackForPercent(){return GameData.Hero(Class).attack+levelAttack;}
    /// <summary>
    /// The assault buff adds 20% of base attack. Tenacity adds from 10% at half HP up to 30% at 10%
    /// HP or lower; for example, base 200 at 30% HP gives InverseLerp 0.5, Lerp 0.2, so +40.
    /// </summary>
    float EffectiveAttack(){float value=Attack,baseAttack=BaseAttackForPercent();if(Time.time<buffUntil)value+=baseAttack*.2f;if(Class==HeroClass.Swordsman&&skills[2]>0&&(float)Hp/MaxHp<.5f)value+=baseAttack*Mathf.Lerp(.1f,.3f,Mathf.InverseLerp(.5f,.1f,(float)Hp/MaxHp));return Mathf.Floor(value);}
    /// <summary>
    /// Skill damage is effective attack times the talent skill multiplier and the gear skill bonus,
    /// floored.
    /// </summary>
    float SkillAttack(){return Mathf.Floor(EffectiveAttack()*TalentSystem.SkillMultiplier(GameBootstrap.Instance.LearnedTalents)*(1f+SkillDamageBonus));}
    void BasicAttack()
    {
        EnemyController target=Nearest(AttackRange);if(!target)return;
        Vector2 direction=((Vector2)target.transform.position-(Vector2)transform.position).normalized;lastDirection=direction;actor.Face(direction);
        // Each b10 stack adds 3% of the class base attack rate; for example, base rate 1 and 10
        // stacks add 0.3, so a rate of 1.5 becomes 1.8 and the next attack comes about 0.56 s
        // later.
        float speed=Time.time<betaUntil?GameData.Hero(Class).attackRate*betaStacks*.03f:0;nextBasic=Time.time+1f/Mathf.Max(.1f,AttackRate+speed);
        actor.PlayAttack(.45f);
        if(Class==HeroClass.Swordsman)
        {
            RuntimeAudio.Play("slash",.18f,.08f);
            float angle=Mathf.Atan2(direction.y,direction.x)*Mathf.Rad2Deg;
            RuntimeVisuals.CinematicSprite((Vector2)transform.position,"aaa_sword_slash",220,Color.white,.3f,angle,0,24);
            RuntimeVisuals.SlashArc((Vector2)transform.position,direction,100,new Color(1,.84f,.32f),120);
            RuntimeVisuals.Burst(target.transform.position,new Color(1,.92f,.55f),28,18,.22f);
            // The swing hits every enemy within 100 of the hero, not only the chosen target.
            foreach(EnemyController e in Enemies(transform.position,100))Hit(e,EffectiveAttack());
        }
        else
        {
            // Mage bolts fly at 500 and other ranged shots at 700; both home on the chosen target.
            Color c=Class==HeroClass.Mage?new Color(.48f,.3f,1f):new Color(.62f,1,.22f);RuntimeAudio.Play("arrow",.12f,.05f);RuntimeVisuals.MuzzleFlash(transform.position+(Vector3)(direction*18),c,Class==HeroClass.Mage?42:34);SpawnProjectile(target,EffectiveAttack(),Class==HeroClass.Mage?500:700,2,false,false,Class==HeroClass.Mage?100:50,false,null,1);
        }
        // Talent b11 fires a second projectile at the same target for 30% of effective attack.
        if(GameBootstrap.Instance.HasTalent("b11"))SpawnProjectile(target,EffectiveAttack()*.3f,650,2,false,false,0,false,null,1);
    }
    public bool Learn(int index)
    {
        // Fails without spending a point when the index is out of range or no skill points remain.
        if(index<0||index>3||SkillPoints<=0)return false;
        if(index==2&&skills[2]>=1)return false; // あきらめない／Tenacity may have only one point
        // Level / 50 is integer division: at level 49 it gives 0, so even the first point is
        // blocked; at level 99 it gives 1, so one point is allowed, and a second needs level 100.
        if(index==3&&Level/50<=skills[3])return false; // 回転斬り／block additional points until the next 50 levels
        skills[index]++;SkillPoints--;RuntimeAudio.Play(index==2?"passive_learn":"skill_learn",.22f,.12f);return true;
    }
    public float Cooldown(int index){return cooldowns[index];}
    void Cast(int i)
    {
        // Nothing happens while dead, when the skill is unlearned or while it is cooling down.
        if(!IsAlive||skills[i]<=0||cooldowns[i]>0)return;
        // Each branch sets its MP cost and returns before any effect when MP is short; the MP is
        // deducted once at the end, only when the branch finishes.
        float mp=0,cd=0,damage=SkillAttack();string sound="skill";
        if(Class==HeroClass.Swordsman)
        {
            // The damage is doubled per skill level, and the hero heals 10% of the total damage
            // actually dealt to all enemies within 200.
            if(i==0){mp=200;cd=10;sound="heal_wave";if(Mp<mp)return;cooldowns[i]=cd;int total=0;foreach(EnemyController e in Enemies(transform.position,200))total+=Hit(e,damage*2*skills[0]);Hp=Mathf.Min(MaxHp,Hp+Mathf.FloorToInt(total*.1f));Fx(new Color(.25f,1,.5f),200,100);RuntimeVisuals.Field(transform.position,new Color(.2f,1,.45f),200,.75f,false);}
            else if(i==1){mp=300;cd=20;sound="assault";if(Mp<mp)return;cooldowns[i]=cd;buffUntil=Time.time+10;Fx(new Color(1,.12f,.06f),110,90);RuntimeVisuals.Field(transform.position,new Color(1,.08f,.025f),95,1.2f,false);RuntimeVisuals.RedAura(gameObject,10);}
            else if(i==2){return;}
            else{mp=500;cd=30;sound="earthquake";if(Mp<mp)return;cooldowns[i]=cd;foreach(EnemyController e in Enemies(transform.position,300)){Hit(e,damage*5);e.Stun(3);}Fx(new Color(.35f,.7f,1),300,125);RuntimeVisuals.Field(transform.position,new Color(.25f,.62f,1),300,1.1f,false);}
        }
        else if(Class==HeroClass.Archer)
        {
            // For Arrow Rain, the target point is clamped into the playable area. Damage is 3x
            // with +30% per level beyond the first; level 3 gives 3 * 1.6 = 4.8x.
            if(i==0){mp=100;cd=10;sound="multishot";if(Mp<mp)return;cooldowns[i]=cd;StartCoroutine(MultiShot());}
            else if(i==1){mp=300;cd=15;sound="arrow_rain";if(Mp<mp)return;cooldowns[i]=cd;Vector2 raw=CursorWorld();Rect playableArea=GameBootstrap.Instance.MovementBounds();Vector2 clamped=new Vector2(Mathf.Clamp(raw.x,playableArea.xMin,playableArea.xMax),Mathf.Clamp(raw.y,playableArea.yMin,playableArea.yMax));StartCoroutine(ArrowRain(clamped,damage*3*(1+.3f*Mathf.Max(0,skills[1]-1))));}
            else if(i==2){mp=300;cd=20;sound="trap";if(Mp<mp)return;cooldowns[i]=cd;StartCoroutine(Trap(transform.position));}
            else{mp=500;cd=30;sound="piercing";if(Mp<mp)return;cooldowns[i]=cd;Vector2 direction=(CursorWorld()-(Vector2)transform.position).normalized;SpawnPiercing(direction,damage*7);}
        }
        else
        {
            if(i==0){mp=100;cd=10;sound="fireball";if(Mp<mp)return;cooldowns[i]=cd;Fireball(damage*2*skills[0]);}
            else if(i==1){mp=300;cd=15;sound="black_hole";if(Mp<mp)return;cooldowns[i]=cd;StartCoroutine(BlackHole(LimitedCursor(300),damage*.3f*(1+.3f*Mathf.Max(0,skills[1]-1))));}
            else if(i==2){mp=400;cd=20;sound="freeze";if(Mp<mp)return;cooldowns[i]=cd;Vector2 c=CursorWorld();foreach(EnemyController e in Enemies(c,150)){Hit(e,damage*2*(1+.3f*Mathf.Max(0,skills[2]-1)));e.Stun(2);}RuntimeVisuals.CinematicSprite(c,"aaa_ice_sigil",300,Color.white,2,0,24,19);RuntimeVisuals.AreaBurst(c,new Color(.25f,.82f,1),150,105,.75f);RuntimeVisuals.Field(c,new Color(.55f,.92f,1),150,2,false);}
            else{mp=700;cd=30;sound="flame_burst";if(Mp<mp)return;cooldowns[i]=cd;StartCoroutine(FlameBurst());}
        }
        // The cooldown is assigned again here with the same value each branch already set.
        Mp-=Mathf.FloorToInt(mp);cooldowns[i]=cd;actor.PlayAttack(.7f);RuntimeAudio.Play(sound,.3f,.08f);
    }
    void Fx(Color color,float radius,int count){RuntimeVisuals.AreaBurst(transform.position,color,radius,count,.62f);}
    IEnumerator MultiShot()
    {
        // One dictionary is shared by all 15 arrows. Arrows aim at the nearest enemy within 1000,
        // or at the cursor when there is none.
        Dictionary<int,int> shared=new Dictionary<int,int>();EnemyController seed=Nearest(1000);Vector2 baseDirection=seed?((Vector2)seed.transform.position-(Vector2)transform.position).normalized:(CursorWorld()-(Vector2)transform.position).normalized;
        for(int wave=0;wave<3;wave++)
        {
            for(int i=0;i<5;i++)
            {
                // Five arrows fan from -22.5 to +22.5 degrees in 11.25 degree steps around the
                // base direction.
                Vector2 direction=Quaternion.Euler(0,0,-22.5f+i*11.25f)*baseDirection;
                // Damage is 0.5 of skill attack plus 0.1 per level beyond the first, read again
                // for each arrow, so buffs gained between waves count.
                SpawnProjectile(null,SkillAttack()*(.5f+.1f*(skills[0]-1)),500,2,true,false,0,true,shared,10,direction,.5f);
            }
            Fx(new Color(.55f,1,.3f),60,28);RuntimeAudio.Play("multishot_wave",.18f,.2f);yield return new WaitForSeconds(.33f);
        }
    }
    IEnumerator ArrowRain(Vector2 point,float damage)
    {
        RuntimeVisuals.ArrowRainLaunch(transform.position,point,200);
        // Damage lands one second after the cast, on whichever enemies are within 200 of the point
        // at that moment.
        yield return new WaitForSeconds(1);
        foreach(EnemyController e in Enemies(point,200))Hit(e,damage);RuntimeVisuals.ArrowRainImpact(point,200);RuntimeAudio.Play("arrow_rain_impact",.38f,.2f);
    }
    IEnumerator Trap(Vector2 point)
    {
        GameObject visual=RuntimeVisuals.Visual("Tree Sap Trap",point,new Vector2(100,100),new Color(.65f,1,.15f,.85f),12);RuntimeVisuals.ArcherTrapVfx(point);RuntimeVisuals.AreaBurst(point,new Color(.55f,1,.16f),150,60,.55f);RuntimeVisuals.Field(point,new Color(.55f,1,.12f),50,5,false);float end=Time.time+5;
        // The first enemy within 50 springs the trap: every enemy within 150 is hit and slowed,
        // and the trap is destroyed. Otherwise it lapses after 5 s.
        while(visual&&Time.time<end){visual.transform.Rotate(0,0,55*Time.deltaTime);foreach(EnemyController e in Enemies(point,50)){foreach(EnemyController nearby in Enemies(point,150)){Hit(nearby,SkillAttack()*.5f);nearby.Slow(.5f,5);}RuntimeVisuals.ArcherTrapImpact(point);Destroy(visual);yield break;}yield return null;}
        if(visual)Destroy(visual);
    }
    IEnumerator BlackHole(Vector2 point,float damage)
    {
        GameObject core=RuntimeVisuals.CinematicSprite(point,"aaa_black_hole",400,Color.white,4,0,32,20);float end=Time.time+4,tick=Time.time+.5f;
        RuntimeVisuals.AreaBurst(point,new Color(.68f,.2f,1),200,100,.8f);RuntimeVisuals.Field(point,new Color(.72f,.22f,1),200,4,true);
        // Every 0.5 s for 4 s, enemies within 200 are pulled toward a random point within 30 of
        // the centre; only those measured within 150 after the pull call take damage. The loop
        // also ends if the visual is destroyed.
        while(core&&Time.time<end){if(Time.time>=tick){tick+=.5f;foreach(EnemyController e in Enemies(point,200)){Vector2 randomPoint=point+Random.insideUnitCircle*30;e.Pull(randomPoint,1000);if(Vector2.Distance(e.transform.position,point)<=150)Hit(e,damage);}RuntimeVisuals.Pulse(point,new Color(.72f,.35f,1,.75f),150,.35f,22);RuntimeAudio.Play("black_hole_tick",.16f,.28f);}yield return null;}
    }
    IEnumerator FlameBurst()
    {
        // Setting channelUntil blocks movement and basic attacks for 3 s; tick starts at now, so
        // the first damage pulse fires on the first loop pass.
        channelUntil=Time.time+3;float tick=Time.time;RuntimeVisuals.CinematicSprite(transform.position,"aaa_fire_explosion",800,new Color(1,.9f,.82f,.9f),3,0,8,17);RuntimeVisuals.AreaBurst(transform.position,new Color(1,.18f,.02f),400,130,.85f);RuntimeVisuals.Field(transform.position,new Color(1,.22f,.02f),400,3,false);
        // The pulse repeats every 0.3 s around the hero's current position, for about 10 pulses.
        // Damage is 0.5 plus the level beyond the first; level 2 gives 1.5x skill attack per
        // pulse.
        while(Time.time<channelUntil){if(Time.time>=tick){tick+=.3f;foreach(EnemyController e in Enemies(transform.position,400))Hit(e,SkillAttack()*(.5f+Mathf.Max(0,skills[3]-1)));RuntimeVisuals.Burst(transform.position,new Color(1,.38f,.04f),400,20,.28f);}yield return null;}
    }
    void Fireball(float damage)
    {
        // Range is capped at 500; the lifetime travel / 300 + 0.1 at speed 300 makes the fireball
        // stop just past the aim point. Travel is at least 12, so a cursor on the hero still gives
        // a short flight.
        Vector2 point=LimitedCursor(500);Vector2 direction=(point-(Vector2)transform.position).normalized;if(direction.sqrMagnitude<.001f)direction=lastDirection.sqrMagnitude>.001f?lastDirection:Vector2.right;float travelDistance=Mathf.Max(12,Vector2.Distance(transform.position,point));
        GameObject fireball=new GameObject("Fireball Projectile Logic");fireball.transform.position=transform.position;fireball.transform.right=direction;
        HomingProjectile p=fireball.AddComponent<HomingProjectile>();p.Setup(this,null,direction,damage,300,travelDistance/300f+.1f,false,true,200,false,null,1,false,24);
        GameObject core=RuntimeVisuals.Visual("Fireball Core Visual",transform.position,new Vector2(62,62),new Color(1f,.3f,.015f),30);core.transform.SetParent(fireball.transform,false);core.transform.localPosition=Vector3.zero;core.transform.localRotation=Quaternion.identity;core.transform.localScale=new Vector2(62,62);
        // If the launch effect throws, the error is logged and a plain trail and emitter are used
        // instead.
        try{RuntimeVisuals.MageFireballLaunch(fireball,direction);}catch(System.Exception exception){Debug.LogException(exception);RuntimeVisuals.AddTrail(fireball,new Color(1f,.22f,.01f),42,.4f);RuntimeVisuals.AttachEmitter(fireball,new Color(1f,.55f,.05f),8,55);}
        RuntimeAudio.Play("fireball_fly",.4f,.12f);
    }
    void SpawnPiercing(Vector2 direction,float damage)
    {
        if(direction.sqrMagnitude<.001f)direction=lastDirection.sqrMagnitude>.001f?lastDirection:Vector2.right;
        GameObject arrow=RuntimeVisuals.Visual("Piercing Arrow",transform.position,new Vector2(138,42),new Color(.74f,1,.16f),30);
        arrow.transform.right=direction;
        HomingProjectile p=arrow.AddComponent<HomingProjectile>();
        // The arrow flies at 300 for 8 / 2.4, about 3.33 s, so about 1000 units, with a hit cap of
        // 999.
        p.Setup(this,null,direction,damage,300,8f/2.4f,true,false,0,false,null,999,true,50);
        try{RuntimeVisuals.PiercingArrowLaunch(arrow,direction);}
        catch(System.Exception exception){Debug.LogException(exception);RuntimeVisuals.AddTrail(arrow,new Color(.45f,1,.08f),52,.5f);RuntimeVisuals.AttachEmitter(arrow,new Color(.55f,1,.12f),8,55);}    
        RuntimeAudio.Play("piercing_whoosh",.52f,.12f);
    }
    void SpawnProjectile(EnemyController target,float damage,float speed,float life,bool piercing,bool explosion,float radius,bool skill,Dictionary<int,int> shared,int cap,Vector2? initial=null,float trackingDelay=0)
    {
        // Aim comes from the given direction first, then the target, then lastDirection.
        Vector2 direction=initial??(target?((Vector2)target.transform.position-(Vector2)transform.position).normalized:lastDirection);Color color=Class==HeroClass.Mage?new Color(.65f,.35f,1):new Color(1,.9f,.35f);
        GameObject go=new GameObject(skill?"Skill Projectile Logic":"Basic Projectile Logic");go.transform.position=transform.position;go.transform.right=direction;
        HomingProjectile p=go.AddComponent<HomingProjectile>();p.Setup(this,target,direction,damage,speed,life,piercing,explosion,radius,skill,shared,cap,false,24,trackingDelay);
        GameObject missile=null;
        Vector2 missileSize;
        if(!skill&&Class==HeroClass.Archer){
            missileSize=new Vector2(62,38);
            missile=RuntimeVisuals.VfxObject("Archer Basic Projectile","aaa_archer_basic_projectile",transform.position,missileSize,Color.white,23);
        }
        else if(!skill&&Class==HeroClass.Mage){
            missileSize=new Vector2(66,40);
            missile=RuntimeVisuals.VfxObject("Mage Basic Projectile","aaa_mage_basic_projectile",transform.position,missileSize,Color.white,23);
        }
        else{
            missileSize=skill?new Vector2(31,10):new Vector2(25,8);
            missile=RuntimeVisuals.Visual(skill?"Skill Arrow Projectile":"Projectile",transform.position,missileSize,color,21);
        }
        if(missile){
            // The visual becomes a child with its local transform reset, so it moves and turns
            // with the logic object.
            missile.transform.SetParent(go.transform,false);
            missile.transform.localPosition=Vector3.zero;
            missile.transform.localRotation=Quaternion.identity;
            missile.transform.localScale=missileSize;
        }
        if(!skill&&Class==HeroClass.Archer){
            RuntimeVisuals.AddTrail(go,new Color(.52f,1,.12f),16,.24f);
            RuntimeVisuals.AddTrail(go,new Color(1,.78f,.18f,.65f),7,.34f);
        }
        else if(!skill&&Class==HeroClass.Mage){
            RuntimeVisuals.AddTrail(go,new Color(.48f,.22f,1),22,.28f);
            RuntimeVisuals.AddTrail(go,new Color(.2f,.8f,1,.7f),8,.42f);
        }
        else RuntimeVisuals.AddTrail(go,color,skill?12:8,skill?.24f:.14f);RuntimeVisuals.AttachEmitter(go,color,!skill&&Class==HeroClass.Mage?5.8f:skill?4.5f:4f,!skill?32:26);
    }
    public int Hit(EnemyController enemy,float raw)
    {
        // Returns the damage the enemy actually took, or 0 for a missing or dead enemy; Cast's
        // heal wave sums this value.
        if(!enemy||enemy.Dead)return 0;
        // The enemy's state is read before damage, so full-HP, bleed and burn bonuses use the
        // state before this hit.
        bool wasFullHp=enemy.Hp>=enemy.MaxHp;bool bleeding=enemy.Bleeding;bool burning=enemy.Burning;
        float critChance=CritChance+(GameBootstrap.Instance.HasTalent("x7")&&bleeding?.05f:0);
        float damage=raw*(1+ExtraDamage);
        if(wasFullHp&&GameBootstrap.Instance.HasTalent("a13"))damage*=1.1f;
        if(enemy.IsBoss&&GameBootstrap.Instance.HasTalent("a14"))damage*=1.05f;
        if(burning&&GameBootstrap.Instance.HasTalent("f7"))damage*=1.08f;
        if(GameBootstrap.Instance.HasTalent("p4")&&enemy.PoisonStacks>0)damage+=EffectiveAttack()*.1f;
        // Talent a16 replaces the whole computed damage with HP plus defense plus 1 once the enemy
        // is below 5% HP; a crit still multiplies the result.
        if(GameBootstrap.Instance.HasTalent("a16")&&(float)enemy.Hp/enemy.MaxHp<.05f)damage=enemy.Hp+enemy.Stats.defense+1;
        bool crit=Random.value<critChance;if(crit)damage*=CritDamage;
        int actual=enemy.TakeDamage(damage,crit,false,ArmorPenetration);
        // Life steal uses the damage actually dealt, not the raw value.
        if(LifeSteal>0)Hp=Mathf.Min(MaxHp,Hp+Mathf.FloorToInt(actual*LifeSteal));
        if(EnchantHealChance>0&&Random.Range(0,100)<EnchantHealChance){Hp=Mathf.Min(MaxHp,Hp+EnchantHealAmount);RuntimeAudio.Play("enchant_heal",.18f,.12f);}        
        if(EnchantMpChance>0&&Random.Range(0,100)<EnchantMpChance){Mp=Mathf.Min(MaxMp,Mp+EnchantMpAmount);RuntimeAudio.Play("enchant_mana",.18f,.12f);}        
        if(crit)
        {
            if(GameBootstrap.Instance.HasTalent("t7"))ApplyTempAttackSpeed("t7",.2f,5);
            if(GameBootstrap.Instance.HasTalent("t8"))StartCoroutine(TempAttack(.03f,5));
            // The streak counts crits in a row across Hit calls; any non-crit resets it, and t11
            // resets it after its third crit.
            critStreak++;
            if(GameBootstrap.Instance.HasTalent("t11")&&critStreak>=3){critStreak=0;foreach(EnemyController nearby in Enemies(enemy.transform.position,50))if(nearby!=enemy)nearby.TakeDamage(EffectiveAttack()*CritDamage,false,false,0);RuntimeVisuals.Burst(enemy.transform.position,Color.yellow,50,35,.65f);}
        }
        else critStreak=0;
        // The slow and accuracy enchants can only trigger on crits.
        if(crit&&EnchantEnemySlowChance>0&&Random.Range(0,100)<EnchantEnemySlowChance){enemy.Slow(.9f,5);RuntimeAudio.Play("enchant_debuff",.16f,.15f);} 
        if(crit&&EnchantEnemyAccuracyChance>0&&Random.Range(0,100)<EnchantEnemyAccuracyChance)enemy.WeakenAccuracy(5);
        ApplyProcs(enemy,crit);
        return actual;
    }
    void ApplyProcs(EnemyController enemy,bool crit)
    {
        if(GameBootstrap.Instance.HasTalent("a10")&&Random.value<.03f)StartCoroutine(TempAttack(.03f,5));
        if(GameBootstrap.Instance.HasTalent("a11")&&Random.value<.05f)StartCoroutine(TempFlatAttack(50,5));
        if(GameBootstrap.Instance.HasTalent("b7")&&Random.value<.03f)ApplyTempAttackSpeed("b7",.2f,5);
        if(GameBootstrap.Instance.HasTalent("b8")&&Random.value<.05f)ApplyTempAttackSpeed("b8",.3f,5);
        // Each b10 hit adds a stack, up to 10, and refreshes a 5 s window; a hit after the window
        // expires starts again at 1.
        if(GameBootstrap.Instance.HasTalent("b10")){betaStacks=Time.time<betaUntil?Mathf.Min(10,betaStacks+1):1;betaUntil=Time.time+5;if(betaStacks==1||betaStacks==10)RuntimeAudio.Play("passive_proc",.12f,.3f);}
        if(GameBootstrap.Instance.HasTalent("x1")&&Random.value<.03f)enemy.ApplyBleed(EffectiveAttack()*.1f,3+(GameBootstrap.Instance.HasTalent("x3")?.5f:0));
        if(GameBootstrap.Instance.HasTalent("p1")&&Random.value<.05f)enemy.ApplyPoison(EffectiveAttack()*.1f,5+(GameBootstrap.Instance.HasTalent("p3")?1:0),1);
        // Talent l6 needs the enemy to have been shocked before this proc; it then damages every
        // enemy within 50, including the target.
        if(GameBootstrap.Instance.HasTalent("l1")){if(Random.value<.05f+(GameBootstrap.Instance.HasTalent("l4")?.03f:0)){bool existing=enemy.Shocked;enemy.ApplyShock(3);enemy.Stun(.5f);if(existing&&GameBootstrap.Instance.HasTalent("l6")){foreach(EnemyController nearby in Enemies(enemy.transform.position,50))nearby.TakeDamage(EffectiveAttack()*2,false,false,0);RuntimeVisuals.AreaBurst(enemy.transform.position,new Color(.35f,.75f,1),50,70,.48f);RuntimeAudio.Play("thunder",.34f,.2f);}}}
        if(GameBootstrap.Instance.HasTalent("l5")&&enemy.Shocked&&Random.value<.2f)StartCoroutine(LightningChain(enemy));
        if(GameBootstrap.Instance.HasTalent("f1")&&Random.value<.03f)enemy.ApplyBurn(EffectiveAttack()*.5f*(GameBootstrap.Instance.HasTalent("f2")?1.1f:1),3);
        // Honor skill 1 adds a chance of an area blast and 2 a chance of a heavy hit with bleed; 3
        // is handled in TakeDamage.
        int honor=GameBootstrap.Instance.HonorSkill;
        if(honor==1&&Random.value<.05f){foreach(EnemyController nearby in Enemies(enemy.transform.position,100))nearby.TakeDamage(EffectiveAttack()*2,false,false,0);RuntimeVisuals.Burst(enemy.transform.position,new Color(1,.45f,.1f),100,45,.65f);RuntimeAudio.Play("explosion_pan",.3f,.18f);}
        else if(honor==2&&Random.value<.08f){enemy.TakeDamage(EffectiveAttack()*5,false,false,0);enemy.ApplyBleed(EffectiveAttack()*.1f,5);}
    }
    IEnumerator LightningChain(EnemyController start)
    {
        // Jumps are 6, plus 1 for l2 and 2 for l3. Visited instance IDs, seeded with the start
        // enemy, make each enemy take at most one jump.
        int jumps=6+(GameBootstrap.Instance.HasTalent("l2")?1:0)+(GameBootstrap.Instance.HasTalent("l3")?2:0);HashSet<int> visited=new HashSet<int>();EnemyController current=start;if(current)visited.Add(current.GetInstanceID());
        for(int jump=0;jump<jumps;jump++)
        {
            yield return new WaitForSeconds(.2f);if(!current||current.Dead)yield break;
            // Each jump waits 0.2 s and picks the nearest unvisited live enemy in the room
            // strictly within 100 of the current one; the chain stops when none is found or the
            // current enemy has died.
            EnemyController next=null;float best=100;
            foreach(EnemyController e in EnemyController.Active){if(!e||e.Dead||e.Room!=GameBootstrap.Instance.CurrentRoom||visited.Contains(e.GetInstanceID()))continue;float d=Vector2.Distance(current.transform.position,e.transform.position);if(d<best){best=d;next=e;}}
            if(!next)yield break;RuntimeVisuals.LightningLink(current.transform.position,next.transform.position,new Color(.35f,.78f,1),.22f);RuntimeAudio.Play("lightning",.22f,.16f);next.TakeDamage(EffectiveAttack()*.5f,false,false,0);next.ApplyShock(3);visited.Add(next.GetInstanceID());current=next;
        }
    }
    public void OnEnemyKilled(EnemyController enemy)
    {
        // Kill procs: a12 grants flat attack and b9 grants attack speed, each with an 8% chance.
        if(GameBootstrap.Instance.HasTalent("a12")&&Random.value<.08f)StartCoroutine(TempFlatAttack(100,5));
        if(GameBootstrap.Instance.HasTalent("b9")&&Random.value<.08f)ApplyTempAttackSpeed("b9",.5f,5);
    }
    /// <summary>
    /// The amount added is recorded so that exactly that much is taken away again, even if level
    /// attack changes meanwhile. A rebirth meanwhile has already cleared it with runAttack, so it
    /// is not taken away twice.
    /// </summary>
    IEnumerator TempAttack(float percent,float seconds){RuntimeAudio.Play("passive_proc",.17f,.22f);int add=Mathf.FloorToInt(BaseAttackForPercent()*percent),rebirths=GameBootstrap.Instance.Rebirths;runAttack+=add;RecalculateStats(false);yield return new WaitForSeconds(seconds);if(rebirths==GameBootstrap.Instance.Rebirths)runAttack-=add;RecalculateStats(false);}
    /// <summary>
    /// Works like TempAttack with a fixed amount; if a rebirth happened meanwhile, the amount is
    /// not taken away again.
    /// </summary>
    IEnumerator TempFlatAttack(int value,float seconds){RuntimeAudio.Play("passive_proc",.17f,.22f);int rebirths=GameBootstrap.Instance.Rebirths;runAttack+=value;RecalculateStats(false);yield return new WaitForSeconds(seconds);if(rebirths==GameBootstrap.Instance.Rebirths)runAttack-=value;RecalculateStats(false);}
    /// <summary>
    /// A fresh proc from the same source only pushes back the end time; the marker key stops a
    /// second coroutine, so one source never stacks with itself, while different sources do.
    /// </summary>
    void ApplyTempAttackSpeed(string source,float percent,float seconds){attackSpeedBuffUntil[source]=Time.time+seconds;if(!attackSpeedBuffUntil.ContainsKey(source+"#active")){attackSpeedBuffUntil[source+"#active"]=1;StartCoroutine(TempAttackSpeed(source,percent));}}
    IEnumerator TempAttackSpeed(string source,float percent)
    {
        RuntimeAudio.Play("passive_proc",.17f,.22f);temporaryAttackSpeedBonus+=percent;RecalculateStats(false);
        while(attackSpeedBuffUntil.ContainsKey(source)&&Time.time<attackSpeedBuffUntil[source])yield return null;
        temporaryAttackSpeedBonus-=percent;attackSpeedBuffUntil.Remove(source);attackSpeedBuffUntil.Remove(source+"#active");RecalculateStats(false);
    }
    public void TakeDamage(float raw,float enemyCrit=0)
    {
        // Defense is subtracted first with a minimum of 1, an enemy crit doubles the result, and
        // reduction is capped at 90%; for example, raw 100, defense 30, a crit and 0.5 reduction
        // give 70, then 140, then 70.
        if(!IsAlive||Time.time<invulnerableUntil)return;float damage=Mathf.Max(1,Mathf.Floor(raw-Defense));if(Random.value<enemyCrit)damage*=2;damage*=1-Mathf.Min(.9f,DamageReduction);Hp=Mathf.Max(0,Hp-Mathf.FloorToInt(damage));
        // Honor skill 3 counter-hits every enemy within 200 for twice the hero's defense on 3% of
        // hits taken.
        if(GameBootstrap.Instance.HonorSkill==3&&Random.value<.03f){foreach(EnemyController nearby in Enemies(transform.position,200))nearby.TakeDamage(Defense*2,false,false,0);RuntimeVisuals.AreaBurst(transform.position,new Color(.3f,.75f,1),200,65,.55f);RuntimeAudio.Play("counter",.28f,.2f);}
        if(Hp<=0)Die();
    }
    /// <summary>
    /// The respawn delay is 5 unscaled seconds, and the sprite is hidden until Respawn.
    /// </summary>
    void Die(){Hp=0;deadUntil=Time.unscaledTime+5;actor.SetMoving(false);GetComponent<SpriteRenderer>().enabled=false;GameBootstrap.Instance.Hud.ShowRespawn(true);}
    /// <summary>
    /// Respawn refills HP and MP, sends the hero back to base and grants 2 s of invulnerability.
    /// </summary>
    void Respawn(){deadUntil=0;Hp=MaxHp;Mp=MaxMp;GetComponent<SpriteRenderer>().enabled=true;GameBootstrap.Instance.ReturnBase();Invulnerable(2);GameBootstrap.Instance.Hud.ShowRespawn(false);}
    public void Invulnerable(float seconds){invulnerableUntil=Time.time+seconds;}
    public void GainExperience(int amount)
    {
        Experience+=amount;
        // The loop allows several level-ups from one gain and stops at level 400, leaving any
        // extra experience stored.
        while(Level<400&&Experience>=NeededExperience)
        {
            // Growth is scaled by 1 + 0.3 per rebirth; two rebirths give 1.6. Needed experience is
            // truncated after each 5% increase: 100, 105, 110, 115. A skill point is granted every
            // 20 levels.
            Experience-=NeededExperience;Level++;float growthMultiplier=1+GameBootstrap.Instance.Rebirths*.3f;levelHp+=Mathf.FloorToInt((100+GameBootstrap.Instance.Growth.hp)*growthMultiplier);levelAttack+=Mathf.FloorToInt((10+GameBootstrap.Instance.Growth.attack)*growthMultiplier);levelDefense+=Mathf.FloorToInt((3+GameBootstrap.Instance.Growth.defense)*growthMultiplier);NeededExperience=(int)(NeededExperience*1.05);if(Level%20==0)SkillPoints++;RecalculateStats(false);
        }
    }
    public bool Rebirth()
    {
        // Rebirth needs level 100 and a rebirth book. It resets level, experience, skills,
        // cooldowns and all level and run growth, then rebuilds stats with a full heal.
        if(Level<100||GameBootstrap.Instance.RebirthBooks<1)return false;
        GameBootstrap.Instance.RebirthBooks--;GameBootstrap.Instance.Rebirths++;Level=1;Experience=0;NeededExperience=100;SkillPoints=1;for(int i=0;i<4;i++){skills[i]=0;cooldowns[i]=0;}levelHp=levelAttack=levelDefense=runHp=runAttack=runDefense=0;RecalculateStats(true);GameBootstrap.Instance.ReturnBase();RuntimeVisuals.Burst(transform.position,new Color(.35f,1,.45f),180,100,.65f);return true;
    }
}
}
