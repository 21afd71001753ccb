/*
 * Runs an 11-wave schedule from a coroutine that polls every frame. Wave 1 starts 30 s after Begin
 * and waves 2 to 10 follow every 120 s. Wave 11 waits until wave 10's spawning has finished and
 * the field is empty, and clearing wave 11 the same way completes the run. Each wave spawns in
 * batches at the portal through its own coroutine, which spawnJobs and Queued track. ForceWave
 * spends gold to start the next wave early or to speed up current spawning, and stays locked until
 * the field is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DefenseMap {
public class WaveManager : MonoBehaviour {
 bool running,completed;float nextWaveAt;int spawnJobs;int fastWave;
 public int CurrentWave{get;private set;}public float TimeToNext{get;private set;}public int Queued{get;private set;}
 /// <summary>
 /// Only enemies with a negative Room count here, which includes the enemies this class spawns with
 /// room -1.
 /// </summary>
 public int FieldAlive{get{return EnemyController.Active.FindAll(e=>e&&e.Room<0).Count;}}
 public int Remaining{get{return Queued+FieldAlive;}}
 public bool InstantLocked{get;private set;}

 public void Begin(){if(running)return;running=true;nextWaveAt=Time.time+30;StartCoroutine(Loop());}
 public void ResetWaves(){StopAllCoroutines();RuntimeAudio.StopBossMusic();running=completed=false;CurrentWave=Queued=spawnJobs=fastWave=0;InstantLocked=false;}
 /// <summary>
 /// StartWave resets the 120 s timer, so a forced wave also pushes back the next timed wave. From
 /// wave 10 onward TimeToNext reads 0, because the later waves wait for a clear field rather than a
 /// timer.
 /// </summary>
 IEnumerator Loop(){while(!completed){if(CurrentWave==0&&Time.time>=nextWaveAt)StartWave(1);else if(CurrentWave>0&&CurrentWave<10&&Time.time>=nextWaveAt)StartWave(CurrentWave+1);else if(CurrentWave==10&&spawnJobs==0&&FieldAlive==0)StartWave(11);else if(CurrentWave==11&&spawnJobs==0&&FieldAlive==0){completed=true;GameBootstrap.Instance.CompleteRun();yield break;}TimeToNext=CurrentWave==0?Mathf.Max(0,nextWaveAt-Time.time):(CurrentWave<10?Mathf.Max(0,nextWaveAt-Time.time):0);if(InstantLocked&&Queued==0&&FieldAlive==0)InstantLocked=false;yield return null;}}void StartWave(int wave){CurrentWave=wave;nextWaveAt=Time.time+120f;StartCoroutine(SpawnRoutine(wave,GameData.BuildWave(wave,GameBootstrap.Instance.Difficulty)));GameBootstrap.Instance.Hud.ShowWaveNotice(wave==11?"最终BOSS · 深渊领主来袭":"第 "+wave+" 波敌人来袭");PlayWaveHorn();}
 /// <summary>
 /// The counters rise before the first spawn, so Loop never sees an idle wave mid-spawn. Waits
 /// happen only between batches, and a forced wave shortens them to .02 s.
 /// </summary>
 IEnumerator SpawnRoutine(int wave,List<EnemyStats> entries){spawnJobs++;Queued+=entries.Count;int start=0;while(start<entries.Count){int count=BatchCount(entries,start);for(int column=0;column<count;column++){var stats=entries[start+column];if(stats.boss)RuntimeAudio.PlayBossMusic();Vector2 portalPoint=GameData.Portal+new Vector2(RowOffset(column,count),0);GameBootstrap.Instance.SpawnEnemy(stats,-1,portalPoint,wave);Queued--;}start+=count;if(start<entries.Count)yield return new WaitForSeconds(fastWave==wave?.02f:GameData.SpawnInterval(wave));}spawnJobs--;if(fastWave==wave)fastWave=0;}
 /// <summary>
 /// A boss always spawns alone, and other enemies spawn up to 10 at a time until the next boss: for
 /// [n, n, n, boss, n], start 0 gives 3 and start 3 gives 1.
 /// </summary>
 public static int BatchCount(List<EnemyStats> entries,int start){if(entries[start].boss)return 1;int count=0;while(count<10&&start+count<entries.Count&&!entries[start+count].boss)count++;return count;}
 /// <summary>
 /// Centers a row around the portal with a spacing of 33.33: for a count of 3, the offsets are
 /// -33.3, 0 and 33.3.
 /// </summary>
 public static float RowOffset(int column,int count){return (column-(count-1)*.5f)*33.333332f;}

 /// <summary>
 /// The gold check comes last, so gold is spent only when the lock and wave limits allow the force.
 /// While spawning is still running, the current wave is sped up instead of a new wave starting.
 /// </summary>
 public bool ForceWave(){if(InstantLocked||(CurrentWave>=10&&spawnJobs==0)||!GameBootstrap.Instance.SpendGold(10000))return false;InstantLocked=true;if(spawnJobs>0)fastWave=CurrentWave;else StartWave(Mathf.Max(1,CurrentWave+1));return true;}
 public void NotifyDeath(EnemyController enemy){}
 /// <summary>
 /// 3 s tone rising from 170 to 520 Hz: the phase is the integral of that frequency, 170 + 350t/3.
 /// The clip is destroyed after 3.2 s, once playback has ended.
 /// </summary>
 void PlayWaveHorn(){int count=22050*3;var clip=AudioClip.Create("Wave horn",count,1,22050,false);var data=new float[count];for(int i=0;i<count;i++){float t=i/22050f;float fade=1-t/3;float phase=170*t+175*t*t/3;data[i]=Mathf.Sin(2*Mathf.PI*phase)*.045f*fade;}clip.SetData(data,0);RuntimeAudio.PlayClip(clip,.70f);Destroy(clip,3.2f);}
}}
