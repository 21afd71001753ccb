/*
 * Declares shared enums for language, gear slots, enemy kinds and hero classes, plus a
 * serializable struct of growth stats and talent point counters.
 */
using System;
using UnityEngine;

namespace DefenseMap {
public enum GameLanguage{Chinese,Japanese,Korean,English,TraditionalChinese}
public enum GearType{Weapon,Armor,Necklace,Ring,Bow,Mask,Shoes,Gloves,Bracelet,Cloak}
public enum EnemyKind{Normal,Ranged,HeadlessKnight,Druid,BoneDragon,Troll,Golem,AbyssLord,Training,
 FireDragon,WaterDragon,WoodDragon}
public enum HeroClass{Swordsman,Archer,Mage}
[Serializable]public struct GrowthSave{public int hp,attack,defense,clears,talentPoints,talentPointBase;}
}
