/*
 * Animates an actor's sprite in one of two modes. Dragon mode hides this object's renderer, builds
 * a child body with a DragonMotion, and passes it movement, attack progress and a speed factor
 * each frame. Sheet mode picks frames from walk and attack sheets laid out as four direction rows.
 * Face, SetMoving and PlayAttack only record state, and Update turns that state into the shown
 * frame.
 */
using UnityEngine;
namespace DefenseMap {
public class ActorAnimator : MonoBehaviour {
 SpriteRenderer rendererRef; Sprite[] walk, attack; int direction; float attackUntil, attackStart; bool moving;
 Transform dragonBody; DragonMotion dragonMotion;
 public void InitializeDragon(string asset){
  GetComponent<SpriteRenderer>().enabled=false;
  var child=new GameObject("Dragon Body");child.transform.SetParent(transform,false);dragonBody=child.transform;
  rendererRef=child.AddComponent<SpriteRenderer>();rendererRef.sprite=RuntimeVisuals.Load(asset);rendererRef.sortingOrder=6;rendererRef.color=Color.white;rendererRef.enabled=false;
  dragonMotion=child.AddComponent<DragonMotion>();
  // The tint comes from the asset suffix: "_2" gives light blue, "_1" gives light green, and
  // anything else stays white.
  var color=asset.EndsWith("_2")?new Color(.48f,.82f,1):(asset.EndsWith("_1")?new Color(.55f,1,.55f):Color.white);
  dragonMotion.Initialize(rendererRef.sprite.texture,color);
 }
 public void Initialize(string walkSheet,string attackSheet){
  rendererRef=GetComponent<SpriteRenderer>();walk=RuntimeVisuals.Sheet(walkSheet,8);
  // The walk sheet is always cut 8 wide, while the attack sheet's width is guessed from the walk
  // sheet's name: 13, 7 or 6 columns.
  int columns=walkSheet.Contains("archer")||walkSheet.Contains("ranged")?13:(walkSheet.Contains("mage")?7:6);
  attack=RuntimeVisuals.Sheet(attackSheet,columns);
 }
 public void Face(Vector2 vector){
  if(vector.sqrMagnitude<.001f)return;
  if(dragonBody){rendererRef.flipX=vector.x<0;return;}
  // Rows are 0 for down, 1 for left, 2 for up and 3 for right, and the vertical axis wins a tie.
  direction=Mathf.Abs(vector.y)>=Mathf.Abs(vector.x)?(vector.y<0?0:2):(vector.x<0?1:3);
 }
 public void SetMoving(bool value){moving=value;}
 public void PlayAttack(float duration=.45f){attackStart=Time.time;attackUntil=Time.time+duration;}
 void Update(){
  if(dragonBody){
   // p runs from 0 to 1 over the attack and is -1 otherwise: PlayAttack(.45) at 10 s gives p = .5
   // at 10.225 s.
   float p=Time.time<attackUntil?Mathf.Clamp01((Time.time-attackStart)/Mathf.Max(.01f,attackUntil-attackStart)):-1f;
   var enemy=GetComponent<EnemyController>();dragonBody.localScale=new Vector3(rendererRef.flipX?-1:1,1,1);
   dragonMotion.Animate(moving&&p<0,p,enemy?enemy.Stats.speed/20f:1);return;
  }
  if(!rendererRef||walk==null)return;
  bool playingAttack=Time.time<attackUntil&&attack!=null&&attack.Length>=4;Sprite[] sheet=playingAttack?attack:walk;int columns=Mathf.Max(1,sheet.Length/4);int column;
  // Walking cycles at 10 frames a second: 32 sprites give 8 columns, so at 1.25 s the column is 12
  // % 8 = 4, and standing still shows column 0.
  if(playingAttack)column=Mathf.Clamp(Mathf.FloorToInt((Time.time-attackStart)/Mathf.Max(.01f,attackUntil-attackStart)*columns),0,columns-1);else column=moving?Mathf.FloorToInt(Time.time*10)%columns:0;
  rendererRef.sprite=sheet[Mathf.Min(sheet.Length-1,direction*columns+column)];
 }
}}
