/*
 * Tracks base hit points and level; damage that reaches zero pauses the game and shows an end
 * message, while Update slowly regenerates health.
 */
using UnityEngine;
namespace DefenseMap {
/// <summary>
/// Update heals 1% of MaxHp per second and keeps the fraction in carry. For example, 10000 × 0.01 ×
/// 0.016s adds 1.6, which heals 1 and keeps 0.6.
/// </summary>
public class BaseController:MonoBehaviour { public int MaxHp{get;private set;}=10000; public int Hp{get;private set;}=10000; public int Level{get;private set;}=1; float carry; public void Initialize(){ResetBase();} public void ResetBase(){MaxHp=Hp=10000;Level=1;carry=0f;} public void Upgrade(){if(Level>=100)return;Level++;MaxHp+=1000;Hp+=1000;} public void TakeDamage(float value){Hp=Mathf.Max(0,Hp-Mathf.FloorToInt(value));if(Hp<=0){GameBootstrap.Instance.SetPaused(true);GameBootstrap.Instance.Hud.ShowEnd("基地被摧毁");}} void Update(){if(Hp<=0||Time.timeScale==0f)return;carry+=MaxHp*0.01f*Time.deltaTime;int whole=Mathf.FloorToInt(carry);if(whole>0){carry-=whole;Hp=Mathf.Min(MaxHp,Hp+whole);}}
}}
