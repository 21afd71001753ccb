/*
 * Moves a projectile along a heading each frame, can steer it toward an enemy, and tests which
 * enemies the path crossed during that frame. Setup must run first, because it sets the owner, the
 * target, the hit-count dictionary and the cap that Update, Track and Nearest all read. Damage
 * goes through owner.Hit. A per-projectile set blocks repeat hits, and the passed-in dictionary
 * stops hits on an enemy once its count reaches cap. Non-piercing projectiles are destroyed on
 * their first hit, while fireballs explode on first contact or when life runs out.
 */
using System.Collections.Generic; using UnityEngine;
namespace DefenseMap { public class HomingProjectile : MonoBehaviour { HeroController owner; EnemyController target; Vector2 direction; float damage, speed, life, initialAngle, explosionRadius, age, trackingDelay; bool piercing, fireball, skill, big; Dictionary<int,int> shared; int cap; float turnLimit = 120f; float halfWidth = 24f; readonly HashSet<int> hit = new HashSet<int>(); public void Setup(HeroController source, EnemyController tracked, Vector2 dir, float value, float moveSpeed, float seconds, bool pierce, bool isFireball, float explosion, bool isSkill, Dictionary<int,int> hitCounts, int perTarget, bool isBig = false, float width = 24f, float trackDelay = 0f){ owner=source;target=tracked;direction=dir.normalized;damage=value;speed=moveSpeed;life=seconds;piercing=pierce;fireball=isFireball;explosionRadius=explosion;skill=isSkill;shared=hitCounts;cap=perTarget;big=isBig;halfWidth=width;trackingDelay=Mathf.Max(0f,trackDelay);initialAngle=Mathf.Atan2(direction.y,direction.x)*Mathf.Rad2Deg;}
        /// <summary>
        /// Fireball and big projectiles never steer, and the rest steer only once age reaches
        /// trackingDelay. The position moves before the hit checks, so the start-to-end segment
        /// covers the whole frame's travel.
        /// </summary>
        void Update(){if(Time.timeScale==0f) return; life-=Time.deltaTime; age+=Time.deltaTime; if(!fireball && !big && age>=trackingDelay)Track(); Vector2 start=transform.position; Vector2 end=start+direction*speed*Time.deltaTime; transform.position=end; transform.right=direction;
            // The loop runs over a snapshot, so changes to the list during a hit don't affect it.
            // Big projectiles use halfWidth as their hit radius, and all others use 25.
            foreach(var e in EnemyController.Active.ToArray()){ if(!e||e.Dead||e.Room!=GameBootstrap.Instance.CurrentRoom||hit.Contains(e.GetInstanceID()))continue; if(shared!=null&&shared.ContainsKey(e.GetInstanceID())&&shared[e.GetInstanceID()]>=cap)continue; float radius=big?halfWidth:25f;
                if(DistanceToSegment(e.transform.position,start,end)>radius) continue;
                // A fireball explodes at the first enemy it touches and returns, skipping the hit
                // set and counting.
                if(fireball){Explode(e.transform.position);return;} owner.Hit(e,damage); if(ClassPoison())e.ApplyPoison(owner.Attack*0.1f,3,1);
                // When explosionRadius is above zero, a non-piercing hit also deals the same
                // damage to every other enemy in that radius, and then the projectile is
                // destroyed.
                hit.Add(e.GetInstanceID()); if(shared!=null){int id = e.GetInstanceID(); shared[id]=shared.ContainsKey(id)?shared[id]+1:1;} Color burst=owner.Class==HeroClass.Mage?new Color(.68f,.35f,1):new Color(1f,.9f,.32f); RuntimeVisuals.Burst(e.transform.position, burst, big?42:20, big?20:10, .22f); if(big) { RuntimeVisuals.PiercingArrowImpact(e.transform.position, direction); RuntimeAudio.Play("piercing_impact", .25f, .07f); } if(big)e.Knockback(direction,50,1000f); if(!piercing){ if(explosionRadius>0){ foreach(var other in EnemiesAt(e.transform.position,explosionRadius)) if(other!=e) owner.Hit(other,damage); RuntimeVisuals.AreaBurst(e.transform.position, burst, explosionRadius, owner.Class==HeroClass.Mage?70:52, owner.Class==HeroClass.Mage?.52f:.4f); RuntimeVisuals.RadialBolts(e.transform.position, burst, explosionRadius, owner.Class==HeroClass.Mage?7:4, owner.Class==HeroClass.Mage?.38f:.25f); } Destroy(gameObject);return;}
            } if(life<=0){ if(fireball) Explode(transform.position); else { if(big) { RuntimeVisuals.PiercingArrowFinish(transform.position, direction); RuntimeAudio.Play("piercing_finish", .2f, .12f); } Destroy(gameObject); } } }
        /// <summary>
        /// The projection is clamped to the segment. For example, with start (0,0), end (10,0) and
        /// point (15,3), t clamps from 1.5 to 1, giving a distance of about 5.83.
        /// </summary>
        float DistanceToSegment(Vector2 point,Vector2 start,Vector2 end){ var segment=end-start; float sq=segment.sqrMagnitude; if(sq<0.0001f)return Vector2.Distance(point,start); float t=Mathf.Clamp01(Vector2.Dot(point-start,segment)/sq); return Vector2.Distance(point,start+segment*t); }
        bool ClassPoison()=>false;
        /// <summary>
        /// Targets that are capped, dead, in another room or already hit are swapped for the
        /// nearest eligible enemy.
        /// </summary>
        void Track(){ if(target && shared!=null && shared.ContainsKey(target.GetInstanceID()) && shared[target.GetInstanceID()]>=cap) target=null; if(!target||target.Dead||target.Room!=GameBootstrap.Instance.CurrentRoom||hit.Contains(target.GetInstanceID()))target=Nearest(); if(!target)return; float targetAngle=Mathf.Atan2(target.transform.position.y-transform.position.y,target.transform.position.x-transform.position.x)*Mathf.Rad2Deg;
            // The heading stays within turnLimit of the launch angle and turns at most 180° per
            // second. For example, a shot launched at 0° toward a target at 170° aims for 120°.
            float delta=Mathf.DeltaAngle(initialAngle,targetAngle), limited=initialAngle+Mathf.Clamp(delta,-turnLimit,turnLimit); float current=Mathf.MoveTowardsAngle(Mathf.Atan2(direction.y,direction.x)*Mathf.Rad2Deg,limited,180f*Time.deltaTime); direction=new Vector2(Mathf.Cos(current*Mathf.Deg2Rad),Mathf.Sin(current*Mathf.Deg2Rad)); }
        EnemyController Nearest(){EnemyController best=null;float bestd=float.MaxValue;foreach(var e in EnemyController.Active){if(!e||e.Dead||e.Room!=GameBootstrap.Instance.CurrentRoom||hit.Contains(e.GetInstanceID()))continue;int id=e.GetInstanceID();if(shared!=null&&shared.ContainsKey(id)&&shared[id]>=cap)continue;float d=((Vector2)(e.transform.position-transform.position)).sqrMagnitude;if(d<bestd){bestd=d;best=e;}}return best;}
        List<EnemyController> EnemiesAt(Vector2 p,float r){var o=new List<EnemyController>();foreach(var e in EnemyController.Active)if(e&&e.Room==GameBootstrap.Instance.CurrentRoom&&Vector2.Distance(p,e.transform.position)<=r)o.Add(e);return o;}
        /// <summary>
        /// An explosion damages every enemy in the radius, including the one it touched, without
        /// checking the hit set or cap.
        /// </summary>
        void Explode(Vector2 p){foreach(var e in EnemiesAt(p,explosionRadius))owner.Hit(e,damage); RuntimeVisuals.MageFireballImpact(p,explosionRadius,direction); RuntimeAudio.Play("fireball_impact",.48f,.12f); Destroy(gameObject);}}}
