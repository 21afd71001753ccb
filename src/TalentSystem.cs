/*
 * Holds a fixed talent catalog built once in the static constructor, together with the rules for
 * learning talents and turning them into stats. Callers pass learned talents as a set of ids.
 * CanLearn checks cost and tier gating. StaticBonus, AttackPercent and SkillMultiplier each read
 * flat, percent or multiplier effects from specific hard-coded ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DefenseMap {
/// <summary>
/// cost is in talent points and is compared with the available points in CanLearn.
/// </summary>
public class TalentSpec {public string id,branch,rarity,description;public int cost;public TalentSpec(string i,string b,string r,int c,string d){id=i;branch=b;rarity=r;cost=c;description=d;}}
public static class TalentSystem {
 public static readonly List<TalentSpec> All;
 static TalentSpec T(string i,string b,string r,int c,string d){return new TalentSpec(i,b,r,c,d);}
 static TalentSystem(){
  var baseTalents=new List<TalentSpec>();
  // The core branches 阿尔法, 贝塔 and 西塔 step through the tiers 白色, 绿色 and 蓝色 and end in one 紫色
  // talent.
  baseTalents.Add(T("a1","阿尔法","白色",3,"攻击力 +10"));baseTalents.Add(T("a2","阿尔法","白色",5,"攻击力 +15"));baseTalents.Add(T("a3","阿尔法","白色",10,"攻击力 +20"));baseTalents.Add(T("a4","阿尔法","白色",15,"攻击力 +1%"));baseTalents.Add(T("a5","阿尔法","白色",25,"攻击力 +1.5%"));baseTalents.Add(T("a6","阿尔法","白色",50,"攻击力 +2%"));baseTalents.Add(T("a7","阿尔法","白色",50,"攻速 -30%，攻击力 +100"));baseTalents.Add(T("a8","阿尔法","白色",50,"暴击率 -10%，攻击力 +100"));baseTalents.Add(T("a9","阿尔法","白色",50,"技能伤害 -5%，攻击力 +100"));
  baseTalents.Add(T("a10","阿尔法","绿色",100,"攻击时3%获得3%攻击力，持续5秒"));baseTalents.Add(T("a11","阿尔法","绿色",100,"攻击时5%获得50攻击力，持续5秒"));baseTalents.Add(T("a12","阿尔法","绿色",100,"击杀时8%获得100攻击力，持续5秒"));baseTalents.Add(T("a13","阿尔法","蓝色",200,"满血敌人伤害 +10%"));baseTalents.Add(T("a14","阿尔法","蓝色",200,"对BOSS伤害 +5%"));baseTalents.Add(T("a15","阿尔法","蓝色",200,"暴击率 -10%，攻击力 +5%"));baseTalents.Add(T("a16","阿尔法","紫色",500,"直接击杀生命低于5%的敌人"));
  baseTalents.Add(T("b1","贝塔","白色",3,"攻速 +3%"));baseTalents.Add(T("b2","贝塔","白色",5,"攻速 +5%"));baseTalents.Add(T("b3","贝塔","白色",10,"攻速 +7%"));baseTalents.Add(T("b4","贝塔","白色",15,"攻速 +10%"));baseTalents.Add(T("b5","贝塔","白色",25,"攻速 +20%"));baseTalents.Add(T("b6","贝塔","白色",50,"攻速 +30%"));baseTalents.Add(T("b7","贝塔","绿色",100,"攻击时3%获得20%攻速，持续5秒"));baseTalents.Add(T("b8","贝塔","绿色",100,"攻击时5%获得30%攻速，持续5秒"));baseTalents.Add(T("b9","贝塔","绿色",100,"击杀时8%获得50%攻速，持续5秒"));baseTalents.Add(T("b10","贝塔","蓝色",200,"命中获得3%攻速，最多10层"));baseTalents.Add(T("b11","贝塔","紫色",500,"每次攻击发射0.3倍攻击弹幕"));
  baseTalents.Add(T("t1","西塔","白色",3,"暴击率 +3%"));baseTalents.Add(T("t2","西塔","白色",5,"暴击率 +4%"));baseTalents.Add(T("t3","西塔","白色",10,"暴击率 +5%"));baseTalents.Add(T("t4","西塔","白色",15,"暴击伤害 +5%"));baseTalents.Add(T("t5","西塔","白色",25,"暴击伤害 +7%"));baseTalents.Add(T("t6","西塔","白色",50,"暴击伤害 +10%"));baseTalents.Add(T("t7","西塔","绿色",100,"暴击时获得20%攻速，持续5秒"));baseTalents.Add(T("t8","西塔","绿色",100,"暴击时获得3%攻击力，持续5秒"));baseTalents.Add(T("t9","西塔","绿色",100,"暴击时获得5%暴击率，持续5秒"));baseTalents.Add(T("t10","西塔","蓝色",200,"暴击使敌人攻速与移速降低20%"));baseTalents.Add(T("t11","西塔","紫色",500,"连续3次暴击产生范围50爆炸"));
  // 血, 毒, 雷 and 火 are non-core branches, so CanLearn applies no tier gating inside them.
  baseTalents.Add(T("x1","血","蓝色",300,"攻击3%施加流血"));
  baseTalents.Add(T("x2","血","绿色",100,"流血伤害 +10%"));baseTalents.Add(T("x3","血","绿色",100,"流血时间 +0.5秒"));
  baseTalents.Add(T("x4","血","蓝色",300,"流血敌人防御 -5%"));baseTalents.Add(T("x5","血","蓝色",500,"流血敌人死亡获得3%攻击"));
  baseTalents.Add(T("x6","血","蓝色",500,"流血可叠3层"));baseTalents.Add(T("x7","血","紫色",1000,"攻击流血敌人暴击率 +5%"));
  baseTalents.Add(T("p1","毒","蓝色",300,"攻击5%施加最多10层中毒"));
  baseTalents.Add(T("p2","毒","绿色",100,"中毒伤害 +5%"));baseTalents.Add(T("p3","毒","绿色",100,"中毒持续 +1秒"));
  baseTalents.Add(T("p4","毒","蓝色",300,"攻击中毒敌人额外0.1倍伤害"));baseTalents.Add(T("p5","毒","蓝色",500,"5层中毒使敌人减速15%"));
  baseTalents.Add(T("p6","毒","紫色",1000,"满层中毒死亡扩散"));
  baseTalents.Add(T("l1","雷","蓝色",300,"攻击5%感电并麻痹0.5秒"));
  baseTalents.Add(T("l2","雷","绿色",100,"闪电链目标 +1"));baseTalents.Add(T("l3","雷","绿色",300,"闪电链目标 +2"));
  baseTalents.Add(T("l4","雷","绿色",300,"感电概率 +3%"));baseTalents.Add(T("l5","雷","蓝色",500,"攻击感电敌人20%触发闪电链"));
  baseTalents.Add(T("l6","雷","紫色",1000,"再次感电时落雷"));
  baseTalents.Add(T("f1","火","蓝色",300,"攻击3%施加燃烧"));
  baseTalents.Add(T("f2","火","绿色",100,"燃烧伤害 +10%"));
  baseTalents.Add(T("f3","火","蓝色",500,"燃烧死亡留下火坑"));baseTalents.Add(T("f4","火","蓝色",500,"暴击击杀火坑范围100"));
  baseTalents.Add(T("f5","火","蓝色",500,"攻击燃烧敌人获得暴击伤害"));baseTalents.Add(T("f6","火","蓝色",500,"暴击燃烧敌人获得暴击率"));
  baseTalents.Add(T("f7","火","紫色",1000,"燃烧敌人受到伤害 +8%"));
  All=baseTalents;
 }
 static bool Core(string branch){return branch=="阿尔法"||branch=="贝塔"||branch=="西塔";}
 /// <summary>
 /// Sums the costs of learned talents in one branch and tier: a1 to a4 give 3 + 5 + 10 + 15 = 33.
 /// </summary>
 static int Spent(HashSet<string> learned,string branch,string rarity){return All.Where(t=>t.branch==branch&&t.rarity==rarity&&learned.Contains(t.id)).Sum(t=>t.cost);}
 public static bool CanLearn(TalentSpec talent,HashSet<string> learned,int points){
  // Known talents and unaffordable talents are refused first, so none of the later gates matter
  // for them.
  if(learned.Contains(talent.id)||points<talent.cost)return false;
  // A non-core talent needs only some core 紫色 talent from any branch.
  if(!Core(talent.branch))return All.Any(t=>Core(t.branch)&&t.rarity=="紫色"&&learned.Contains(t.id));
  // A 绿色 talent needs 50 points spent in its branch's 白色 tier: a1 to a4 (33) are not enough, but
  // adding a5 gives 58.
  if(talent.rarity=="绿色")return Spent(learned,talent.branch,"白色")>=50;
  // Two 绿色 talents at 100 each meet this 200-point gate for 蓝色.
  if(talent.rarity=="蓝色")return Spent(learned,talent.branch,"绿色")>=200;
  // 白色 talents pass here with no gate, and a 紫色 talent needs 200 points spent in 蓝色, which is one
  // 蓝色 talent.
  return talent.rarity!="紫色"||Spent(learned,talent.branch,"蓝色")>=200;
 }
 public static StatBonus StaticBonus(HashSet<string> learned){
  var bonus=new StatBonus();
  // a9's +100 attack is added here, while its 5% skill penalty is applied in SkillMultiplier.
  if(learned.Contains("a1"))bonus.attack+=10;if(learned.Contains("a2"))bonus.attack+=15;if(learned.Contains("a3"))bonus.attack+=20;if(learned.Contains("a7")){bonus.attack+=100;bonus.attackSpeed-=.3f;}if(learned.Contains("a8")){bonus.attack+=100;bonus.critChance-=.1f;}if(learned.Contains("a9"))bonus.attack+=100;
  // a15's crit penalty lives here, and its +5% attack is applied in AttackPercent.
  if(learned.Contains("a15"))bonus.critChance-=.1f;
  // The ids and amounts are parallel arrays matched by index, and all six together add .75 attack
  // speed.
  var speed=new[]{"b1","b2","b3","b4","b5","b6"};var speedAmount=new[]{.03f,.05f,.07f,.1f,.2f,.3f};for(int i=0;i<speed.Length;i++)if(learned.Contains(speed[i]))bonus.attackSpeed+=speedAmount[i];
  var crit=new[]{"t1","t2","t3"};var critAmount=new[]{.03f,.04f,.05f};for(int i=0;i<crit.Length;i++)if(learned.Contains(crit[i]))bonus.critChance+=critAmount[i];
  var damage=new[]{"t4","t5","t6"};var damageAmount=new[]{.05f,.07f,.1f};for(int i=0;i<damage.Length;i++)if(learned.Contains(damage[i]))bonus.critDamage+=damageAmount[i];
  return bonus;
 }
 public static float AttackPercent(HashSet<string> learned){
  // Percentages are kept as fractions, so a4, a5, a6 and a15 together give .095.
  float result=0;if(learned.Contains("a4"))result+=.01f;if(learned.Contains("a5"))result+=.015f;if(learned.Contains("a6"))result+=.02f;
  if(learned.Contains("a15"))result+=.05f;
  return result;
 }
 public static float SkillMultiplier(HashSet<string> learned){return learned.Contains("a9")?.95f:1f;}
}}
