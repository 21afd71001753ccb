/*
 * Builds a textured grid mesh and, on each Animate call, moves every vertex away from its rest
 * position by region weights in texture space. Initialize must run first. Animate passes each rest
 * vertex through Pose into a reused buffer, and OnDestroy frees the mesh and material.
 */
using UnityEngine;
namespace DefenseMap {
/// <summary>
/// rest holds undeformed positions in a unit square centred on the origin; vertices is overwritten
/// on every Animate call.
/// </summary>
public sealed class DragonMotion:MonoBehaviour { const int Grid=24; Mesh mesh; Material material; Vector3[] rest; Vector3[] vertices; float phase;
/// <summary>
/// Each grid cell becomes two triangles from corner a, using a+25, a+1 and a+26, for 24×24×6
/// indices.
/// </summary>
public void Initialize(Texture2D texture, Color tint){mesh=new Mesh{name="Dragon deformable body"};rest=new Vector3[(Grid+1)*(Grid+1)];vertices=new Vector3[rest.Length];Vector2[] uv=new Vector2[rest.Length];Color[] colors=new Color[rest.Length];for(int y=0;y<=Grid;y++)for(int x=0;x<=Grid;x++){int i=y*(Grid+1)+x;uv[i]=new Vector2(x/(float)Grid,y/(float)Grid);rest[i]=new Vector3(uv[i].x-.5f,uv[i].y-.5f,0);colors[i]=Color.white;}int[] triangles=new int[Grid*Grid*6];int t=0;for(int y=0;y<Grid;y++)for(int x=0;x<Grid;x++){int a=y*(Grid+1)+x;triangles[t++]=a;triangles[t++]=a+Grid+1;triangles[t++]=a+1;triangles[t++]=a+1;triangles[t++]=a+Grid+1;triangles[t++]=a+Grid+2;}mesh.vertices=rest;mesh.uv=uv;mesh.colors=colors;mesh.triangles=triangles;mesh.RecalculateBounds();mesh.MarkDynamic();var go=new GameObject("Dragon Animated Mesh");go.transform.SetParent(transform,false);go.AddComponent<MeshFilter>().sharedMesh=mesh;material=new Material(Shader.Find("Sprites/Default")){mainTexture=texture,color=tint};var r=go.AddComponent<MeshRenderer>();r.sharedMaterial=material;r.sortingOrder=6;r.shadowCastingMode=UnityEngine.Rendering.ShadowCastingMode.Off;r.receiveShadows=false;}
/// <summary>
/// Weights work in 0..1 coordinates and limit each offset to one area; for example, the tail weight
/// is 1 at x=0 and 0 from x=.38 on.
/// </summary>
public static Vector3 Pose(Vector3 point,float phase,float movement,float attack){float x=point.x+.5f,y=point.y+.5f;float body=Mathf.SmoothStep(0,1,Mathf.Clamp01((y-.4f)/.4f))*Mathf.SmoothStep(0,1,Mathf.Abs(x-.5f)*2);float wingVertical=Mathf.Clamp01((.48f-y)*3)*Mathf.Clamp01((x-.18f)*2);float tail=Mathf.Clamp01((.38f-x)*4);float head=Mathf.Clamp01((x-.55f)*3)*Mathf.Clamp01((.6f-y)*3);
// Wing points past x=.65 are shifted by π, so the two sides move in opposite directions.
point.x+=body*Mathf.Sin(phase)*.045f*(x<.5f?-1:1)*(.35f+movement*.65f);point.y+=body*Mathf.Sin(phase)*.065f*(.35f+movement*.65f);point.y+=wingVertical*Mathf.Sin(phase*2+(x>.65f?Mathf.PI:0))*.035f*movement;point.x+=tail*Mathf.Sin(phase*.7f+y*5)*.025f;point.x+=head*attack*.065f;point.y-=head*attack*.045f;point.y+=Mathf.Sin(phase*.5f)*.005f;return point;}
/// <summary>
/// Negative progress means no attack. Otherwise the curve dips to -.45 at .125, then peaks at 1 at
/// .625.
/// </summary>
public void Animate(bool moving,float attackProgress,float speedRatio){if(!mesh)return;phase+=Time.deltaTime*(moving?6f*Mathf.Max(.1f,speedRatio):2f);float attack=attackProgress<0?0:attackProgress<.25f?-Mathf.Sin(attackProgress/.25f*Mathf.PI)*.45f:Mathf.Sin((attackProgress-.25f)/.75f*Mathf.PI);for(int i=0;i<rest.Length;i++)vertices[i]=Pose(rest[i],phase,moving?1:0,attack);mesh.vertices=vertices;mesh.RecalculateBounds();}
/// <summary>
/// Meshes and materials created at runtime are not destroyed along with the object.
/// </summary>
void OnDestroy(){if(mesh)Destroy(mesh);if(material)Destroy(material);}}}
