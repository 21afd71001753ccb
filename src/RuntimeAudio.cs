/*
 * Synthesizes every sound at runtime as a mono 22050 Hz clip and caches each clip by cue name.
 * Play throttles each cue, builds its clip on first use, and routes it to PlayClip. PlayClip plays
 * through one lazily created, non-spatial source. Boss music loops on its own GameObject, and
 * StopBossMusic destroys it. InitializeListener leaves only the camera's listener enabled.
 */
using System.Collections.Generic; using UnityEngine;
namespace DefenseMap {
public static class RuntimeAudio {
static readonly Dictionary<string,AudioClip> clips=new Dictionary<string,AudioClip>(); static readonly Dictionary<string,float> nextPlay=new Dictionary<string,float>();
static AudioSource bossMusic; static AudioSource soundEffects;
/// <summary>
/// Every other AudioListener in the scene is disabled, so only this camera's listener hears the
/// sounds.
/// </summary>
public static void InitializeListener(Camera camera){if(!camera)return;var listener=camera.GetComponent<AudioListener>();if(!listener)listener=camera.gameObject.AddComponent<AudioListener>();listener.enabled=true;foreach(var other in Object.FindObjectsOfType<AudioListener>())if(other!=listener)other.enabled=false;}

/// <summary>
/// A spatial blend of 0, no pan and no doppler make every sound play centered, wherever its
/// GameObject sits.
/// </summary>
static void ConfigureCenteredAudio(AudioSource source){source.playOnAwake=false;source.spatialBlend=0f;source.panStereo=0f;source.dopplerLevel=0f;source.spread=0f;source.spatialize=false;}
/// <summary>
/// The source volume stays at 1, so the clamped per-shot volume is the only loudness control.
/// </summary>
public static void PlayClip(AudioClip clip,float volume=0.22f){if(!clip)return;if(!soundEffects){var effectSource=new GameObject("Game Sound Effects");soundEffects=effectSource.AddComponent<AudioSource>();ConfigureCenteredAudio(soundEffects);soundEffects.volume=1f;}soundEffects.PlayOneShot(clip,Mathf.Clamp01(volume));}
/// <summary>
/// With the default throttle, a "hit" at 5.00 s blocks further "hit" calls until 5.04 s. Unscaled
/// time keeps the throttle working when the time scale is changed.
/// </summary>
public static void Play(string cue,float volume=0.22f,float throttle=.04f){float nextTime;if(nextPlay.TryGetValue(cue,out nextTime)&&Time.unscaledTime<nextTime)return;nextPlay[cue]=Time.unscaledTime+throttle;AudioClip clip;if(!clips.TryGetValue(cue,out clip)){clip=Build(cue);clips[cue]=clip;}PlayClip(clip,volume);}
/// <summary>
/// A new source is created only when no music is currently playing. The spawn cue's half-second
/// throttle stops it from repeating on quick calls.
/// </summary>
public static void PlayBossMusic(){if(bossMusic&&bossMusic.isPlaying)return;var source=new GameObject("World Boss BGM");bossMusic=source.AddComponent<AudioSource>();ConfigureCenteredAudio(bossMusic);AudioClip clip;if(!clips.TryGetValue("boss_bgm",out clip)){clip=BuildBossMusic();clips["boss_bgm"]=clip;}bossMusic.clip=clip;bossMusic.loop=true;bossMusic.volume=0.32f;bossMusic.Play();Play("boss_spawn",0.48f,.5f);}
public static void StopBossMusic(){if(bossMusic){Object.Destroy(bossMusic.gameObject);bossMusic=null;}}
/// <summary>
/// Duration falls into tiers of .62, .42, .3 or .18 s, and the base frequency is picked by cue. The
/// (1-p)² envelope fades each clip out. The sweep lowers black_hole from 1.5× to .6×, raises portal
/// from 1× to 2.5×, and lowers other cues to .75×. For example, "slash" is 180 Hz over .18 s, which
/// gives 3969 samples.
/// </summary>
static AudioClip Build(string cue){if(cue=="piercing_whoosh"||cue=="piercing_impact"||cue=="piercing_finish")return BuildPiercing(cue);float duration=cue=="earthquake"||cue=="arrow_rain"||cue=="arrow_rain_impact"||cue=="black_hole"||cue=="flame_burst"||cue=="assault"?.62f:cue=="skill"||cue=="heal_wave"||cue=="fireball"||cue=="freeze"||cue=="piercing"?.42f:cue=="portal"?.3f:.18f;int count=Mathf.CeilToInt(22050f*duration);var data=new float[count];float freq=cue=="slash"?180:cue=="arrow"||cue.Contains("multishot")||cue.Contains("arrow_rain")?720:cue=="hit"?110:cue=="enemy"?85:cue=="portal"?420:cue.Contains("black_hole")?72:cue=="freeze"?1050:cue=="burn"||cue=="fireball"||cue=="flame_burst"?330:cue=="shock"||cue=="lightning"||cue=="thunder"?880:cue=="bleed"?145:cue=="poison"?510:cue=="assault"||cue=="passive_proc"||cue=="tenacity"?240:260;for(int i=0;i<count;i++){float t=i/22050f,p=t/duration,envelope=(1f-p)*(1f-p),sweep=cue.Contains("black_hole")?1.5f-.9f*p:cue=="portal"?1+1.5f*p:1f-.25f*p,changingFrequency=freq*sweep,wobble=cue.Contains("black_hole")?.55f+.45f*Mathf.Sin(t*45f):1f,wave=Mathf.Sin(Mathf.PI*2f*changingFrequency*t),harmonic=Mathf.Sin(Mathf.PI*2f*changingFrequency*2.03f*t)*.35f,noise=(Mathf.PerlinNoise(i*.13f,freq)-.5f)*((cue=="hit"||cue=="enemy"||cue=="earthquake")?.9f:.18f);
data[i]=(wave+harmonic+noise)*envelope*.32f*wobble;}
var c=AudioClip.Create("Runtime "+cue,count,1,22050,false);c.SetData(data,0);return c;}
/// <summary>
/// Noise is the fractional part of a sine hash scaled to -1 to 1. The Lerp acts as a one-pole
/// low-pass, and the whoosh uses the lower factor, .13, so its noise is smoother.
/// </summary>
static AudioClip BuildPiercing(string cue){float duration=cue=="piercing_whoosh"?1.05f:cue=="piercing_impact"?.32f:.48f;int count=Mathf.CeilToInt(22050f*duration);var data=new float[count];float smooth=0f;for(int i=0;i<count;i++){float t=i/22050f,p=t/duration;float r=Mathf.Sin(i*12.9898f+Mathf.Sin(i*.017f)*78.233f);float rawNoise=(r-Mathf.Floor(r))*2f-1f;smooth=Mathf.Lerp(smooth,rawNoise,cue=="piercing_whoosh"?.13f:.34f);float sample;
// The whoosh ramps up over the first 4.5% of the clip and eases out. Its tone sweeps from 1250 Hz
// down to 330 Hz. The impact and finish cues decay exponentially instead.
if(cue=="piercing_whoosh"){float startEnvelope=Mathf.Clamp01(p/.045f),releaseEnvelope=Mathf.Pow(1f-p,.62f),sweep=1250f-920f*p;float arrow=Mathf.Sin(Mathf.PI*2f*sweep*t)+.32f*Mathf.Sin(Mathf.PI*2f*sweep*2.04f*t);float air=smooth*(.42f+.58f*Mathf.Sin(Mathf.PI*p));sample=(arrow*.28f+air*.95f)*startEnvelope*releaseEnvelope;}
else{float burst=Mathf.Exp(-p*(cue=="piercing_impact"?8.5f:5.5f));float body=Mathf.Sin(Mathf.PI*2f*(cue=="piercing_impact"?92:155)*t),spark=Mathf.Sin(Mathf.PI*2f*(980f-620f*p)*t);sample=(body*.72f+spark*.42f+smooth*.62f)*burst;}
// Clamping keeps the summed layers inside the valid sample range.
data[i]=Mathf.Clamp(sample*.42f,-1f,1f);}
var clip=AudioClip.Create("Runtime "+cue,count,1,22050,false);clip.SetData(data,0);return clip;}

/// <summary>
/// 132300 samples is 6 s at 22050 Hz, and the clip loops. Its pulse beats 1.55 times a second and
/// is heard only in the first quarter of each beat.
/// </summary>
static AudioClip BuildBossMusic(){int count=132300;var data=new float[count];
for(int i=0;i<count;i++){float t=i/22050f;float pulse=Mathf.Pow(Mathf.Max(0,1f-Mathf.Repeat(t*1.55f,1f)*4f),2f);float bass=Mathf.Sin(Mathf.PI*2f*48f*t)*.42f+Mathf.Sin(Mathf.PI*2f*72f*t)*.22f;float drum=Mathf.Sin(Mathf.PI*2f*(96+12*Mathf.Sin(t*.7f))*t)*pulse*.62f;float hiss=(Mathf.PerlinNoise(i*.017f,19f)-.5f)*pulse*.25f;data[i]=(bass+drum+hiss)*.23f;}
var clip=AudioClip.Create("World Boss Battle BGM",count,1,22050,false);clip.SetData(data,0);return clip;}
}}
