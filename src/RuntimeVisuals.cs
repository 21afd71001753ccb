/*
 * Builds all of the game's runtime visuals from code. It makes procedural alpha textures, lazily
 * created materials and sprites loaded from Resources, each kept in its own cache. From these it
 * assembles one-shot or looping effect objects out of SpriteRenderer, LineRenderer, TrailRenderer
 * and ParticleSystem components. Burst, Pulse, SlashArc, RadialBolts and Field are the building
 * blocks, and the skill, blood, portal and smoke methods combine them with fixed colours, sizes
 * and sorting orders. Nested MonoBehaviours animate each effect after its Setup call, timing from
 * Time.time and usually destroying their GameObject when normalized time reaches 1. Two timestamp
 * queues cap how many bursts and blood sprays may start within a sliding window.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DefenseMap
{
/// <summary>
/// Static, so every cached sprite, sheet and material is shared by all callers. Each lazy getter
/// tests its field with Unity's implicit bool, which is false for a destroyed object, so a
/// destroyed asset is rebuilt on next access instead of being handed out.
/// </summary>
public static class RuntimeVisuals
{
    /// <summary>
    /// Procedural sprites, each built once on first access by its property below and kept for
    /// reuse.
    /// </summary>
    private static Sprite square;
    private static Sprite glowSprite;
    private static Sprite ringSprite;
    private static Sprite arrowSprite;
    private static Sprite bloodDropSprite;
    private static Sprite bloodSplatterSprite;
    private static Font runtimeFont;
    /// <summary>
    /// Created only by Visual, and only for the "portal" and "base" sprites; it stays null when the
    /// chroma-key shader cannot be found.
    /// </summary>
    private static Material chromaMaterial;
    /// <summary>
    /// Lazily created shared materials; each getter returns null when none of its shaders is found,
    /// so every caller tests the material before assigning it.
    /// </summary>
    private static Material particleMaterial;
    private static Material trailMaterial;
    private static Material bloodMaterial;
    private static Material smokeMaterial;

    /// <summary>
    /// Holds both Load results, keyed by bare resource name, and SkillIcon results, keyed with a
    /// "skill:" prefix, so the two never collide. A missing texture is never stored, so each later
    /// call retries the load.
    /// </summary>
    private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Whole frame arrays produced by Sheet, keyed by sheet name.
    /// </summary>
    private static readonly Dictionary<string, Sprite[]> sheets = new Dictionary<string, Sprite[]>();
    /// <summary>
    /// Sprites from the VFX folder; a missing asset is not stored, so VfxSprite returns Glow and
    /// retries the load on each call.
    /// </summary>
    private static readonly Dictionary<string, Sprite> vfxSprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// One additive material per texture instance, so every glow layer drawn with the same texture
    /// shares a single material.
    /// </summary>
    private static readonly Dictionary<Texture, Material> vfxMaterials = new Dictionary<Texture, Material>();
    /// <summary>
    /// Unscaled start times of recent Burst calls, oldest first. Burst drops entries older than 1.2
    /// s and refuses new bursts while 64 remain.
    /// </summary>
    private static readonly Queue<float> burstTimes = new Queue<float>();
    /// <summary>
    /// Same sliding window for BloodDeath sprays: 1.1 s long, with at most 48 non-boss sprays.
    /// </summary>
    private static readonly Queue<float> bloodBurstTimes = new Queue<float>();

    /// <summary>
    /// A 1×1 white sprite at one pixel per unit, so a transform scale of (w, h) draws a w×h
    /// world-unit rectangle. It is also the fallback for every missing texture in Load, SkillIcon
    /// and Sheet.
    /// </summary>
    public static Sprite Square
    {
        get
        {
            if (square)
            {
                return square;
            }

            var texture = new Texture2D(1, 1);
            texture.name = "Runtime White";
            texture.SetPixel(0, 0, Color.white);
            // Apply uploads the pixel to the GPU; without it the texture would not show the white
            // pixel.
            texture.Apply();
            square = Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1f);

            return square;
        }
    }

    /// <summary>
    /// Soft radial dot: alpha is (1 − r)^1.7 inside the unit circle and 0 outside. For example, at
    /// r = 0.5 the alpha is 0.5^1.7 ≈ 0.31, so the brightness falls off quickly away from the
    /// centre. ParticleMaterial and SmokeMaterial use it as their texture.
    /// </summary>
    private static Sprite Glow
    {
        get
        {
            if (glowSprite)
            {
                return glowSprite;
            }

            glowSprite = ProceduralSprite("Soft Glow", (x, y) =>
            {
                float radius = Mathf.Sqrt(x * x + y * y);
                if (radius >= 1f)
                {
                    return 0f;
                }

                return Mathf.Clamp01(Mathf.Pow(1f - radius, 1.7f));
            });
            return glowSprite;
        }
    }

    /// <summary>
    /// Two Gaussian bands: a main ring peaking at r = 0.76 with width 0.055, and a fainter inner
    /// ring at r = 0.62 weighted 0.45. At r = 0.76 the main term is 1 and the inner term is about
    /// exp(−16), so alpha ≈ 1. At r = 0.62 the main term is about 0.0015, so alpha ≈ 0.45.
    /// </summary>
    private static Sprite Ring
    {
        get
        {
            if (ringSprite)
            {
                return ringSprite;
            }

            ringSprite = ProceduralSprite("Energy Ring", (x, y) =>
            {
                float radius = Mathf.Sqrt(x * x + y * y);
                float ring = Mathf.Exp(-Mathf.Pow((radius - 0.76f) / 0.055f, 2f));
                float inner = Mathf.Exp(-Mathf.Pow((radius - 0.62f) / 0.035f, 2f)) * 0.45f;
                return Mathf.Clamp01(ring + inner);
            });
            return ringSprite;
        }
    }

    /// <summary>
    /// Arrow pointing along +x, which is why callers turn transform.right toward the direction of
    /// travel. The shaft has a half-height of 0.12 and runs from the left edge to x = 0.48. The
    /// head is a triangle from x = 0.15, half-height 0.447, to a point at x = 0.92. The fletching
    /// grows from x = −0.35 to a half-height of 0.28 at x = −1. A glow band of at most 0.35 alpha
    /// reaches zero at |y| = 0.2.
    /// </summary>
    private static Sprite Arrow
    {
        get
        {
            if (arrowSprite)
            {
                return arrowSprite;
            }

            arrowSprite = ProceduralSprite("Energy Arrow", (x, y) =>
            {
                float shaft = Mathf.Abs(y) < 0.12f && x < 0.48f ? 1f : 0f;
                float head = x > 0.15f && Mathf.Abs(y) < (0.92f - x) * 0.58f ? 1f : 0f;
                float tail = x < -0.35f && Mathf.Abs(y) < (-x - 0.2f) * 0.35f ? 1f : 0f;
                float glow = Mathf.Clamp01(1f - Mathf.Abs(y) * 5f) * 0.35f;
                return Mathf.Clamp01(Mathf.Max(Mathf.Max(shaft, head), tail) + glow);
            });
            return arrowSprite;
        }
    }

    /// <summary>
    /// Ellipse stretched along x, with its edge where the weighted radius reaches 0.72: about 0.85
    /// along x and 0.62 along y. It is fully opaque where the weighted radius is at most 0.60. A
    /// faint blob centred at (−0.18, 0.2) adds up to 0.25 alpha. BloodMaterial uses it as its
    /// texture.
    /// </summary>
    private static Sprite BloodDrop
    {
        get
        {
            if (bloodDropSprite)
            {
                return bloodDropSprite;
            }

            bloodDropSprite = ProceduralSprite("Blood Droplet", (x, y) =>
            {
                float shape = Mathf.Sqrt(x * x * 0.72f + y * y * 1.35f);
                float roundDrop = Mathf.Clamp01((0.72f - shape) / 0.12f);
                float tail = Mathf.Clamp01((0.26f - Mathf.Sqrt((x + 0.18f) * (x + 0.18f) + (y - 0.2f) * (y - 0.2f))) / 0.08f) * 0.25f;
                return Mathf.Clamp01(roundDrop + tail);
            });
            return bloodDropSprite;
        }
    }

    private static Sprite BloodSplatter
    {
        get
        {
            if (bloodSplatterSprite)
            {
                return bloodSplatterSprite;
            }

            bloodSplatterSprite = ProceduralSprite("Blood Splatter", (x, y) =>
            {
                // A clean irregular puddle with a few drips around it.
                float radius = Mathf.Sqrt(x * x + y * y);
                float angle = Mathf.Atan2(y, x);
                // Three sine harmonics with 5, 9 and 14 lobes push the edge in and out by up to
                // 0.165 in total, which gives the irregular outline. Where all three sines are 0,
                // the edge sits at r = 0.48 and is fully opaque inside r = 0.425.
                float blob = radius - (0.075f * Mathf.Sin(angle * 5f + 0.8f))
                    - (0.055f * Mathf.Sin(angle * 9f - 1.2f))
                    - (0.035f * Mathf.Sin(angle * 14f));
                float area = Mathf.Clamp01((0.48f - blob) / 0.055f);

                // Each triple is centre x, centre y and radius of one round drip in the −1..1
                // sprite space; the loop below steps through them three at a time.
                float[] drops = new[]
                {
                    -0.72f, 0.18f, 0.12f,
                    0.66f, 0.36f, 0.09f,
                    -0.38f, -0.67f, 0.075f,
                    0.25f, 0.73f, 0.06f
                };
                float drips = 0f;
                for (int i = 0; i < drops.Length; i += 3)
                {
                    float dx = x - drops[i];
                    float dy = y - drops[i + 1];
                    float size = drops[i + 2];
                    // Each drip goes from opaque to clear across 0.025 units past its radius.
                    // Taking the max keeps overlapping drips from summing above 1.
                    drips = Mathf.Max(drips, Mathf.Clamp01((size - Mathf.Sqrt(dx * dx + dy * dy)) / 0.025f));
                }

                // The max of puddle and drips, not their sum, so a drip touching the puddle does
                // not make a brighter seam.
                return Mathf.Max(area, drips);
            });
            return bloodSplatterSprite;
        }
    }

    /// <summary>
    /// Used for the stretched spray particles and their trails in BloodDeath, textured with the
    /// BloodDrop shape.
    /// </summary>
    private static Material BloodMaterial
    {
        get
        {
            if (bloodMaterial)
            {
                return bloodMaterial;
            }

            // The alpha-blended particle shader is tried only when the first lookup returns null;
            // if both fail, the material stays null and BloodDeath leaves the renderer's default
            // material in place.
            Shader shader = Shader.Find("Sprites/Default") ?? Shader.Find("Legacy Shaders/Particles/Alpha Blended");
            if (shader)
            {
                bloodMaterial = new Material(shader);
                bloodMaterial.name = "Runtime Blood Material";
                bloodMaterial.mainTexture = BloodDrop.texture;
            }

            return bloodMaterial;
        }
    }

    /// <summary>
    /// Rasterizes the alpha function into a 128×128 white RGBA32 texture with no mipmaps in linear
    /// colour space. Only alpha varies, so a renderer's colour fully sets the hue. Pixels per unit
    /// equal the size, so the sprite is exactly one world unit across and a transform scale equals
    /// its diameter in world units.
    /// </summary>
    private static Sprite ProceduralSprite(string name, System.Func<float, float, float> alpha)
    {
        const int size = 128;
        var texture = new Texture2D(size, size, TextureFormat.RGBA32, false, true);
        texture.name = name;
        texture.filterMode = FilterMode.Bilinear;
        texture.wrapMode = TextureWrapMode.Clamp;

        var pixels = new Color32[size * size];
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // Samples are taken at pixel centres mapped to −1..1. For example, x = 0 gives
                // −0.992 and x = 127 gives 0.992, so the functions never see exactly ±1.
                float nx = ((x + 0.5f) / size) * 2f - 1f;
                float ny = ((y + 0.5f) / size) * 2f - 1f;
                // Clamped because some shape functions can return values outside 0..1 before
                // rounding to a byte.
                float value = Mathf.Clamp01(alpha(nx, ny));
                // Row-major, with row 0 at the bottom of a Unity texture, so positive ny is the
                // top of the sprite.
                pixels[y * size + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(value * 255f));
            }
        }

        texture.SetPixels32(pixels);
        // The second argument makes the texture non-readable and frees its CPU copy; SetPixel or
        // GetPixel on these textures will fail after this.
        texture.Apply(false, true);
        return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), size);
    }

    /// <summary>
    /// Soft additive material shared by Burst, Field, AttachEmitter, RedAura, the portal aura and
    /// the skill particle trails. It tries three shaders in turn and uses the Glow texture so each
    /// particle draws as a soft dot.
    /// </summary>
    private static Material ParticleMaterial
    {
        get
        {
            if (particleMaterial)
            {
                return particleMaterial;
            }

            Shader shader = Shader.Find("Legacy Shaders/Particles/Additive");
            if (!shader)
            {
                shader = Shader.Find("Particles/Standard Unlit");
            }
            if (!shader)
            {
                shader = Shader.Find("Sprites/Default");
            }

            if (shader)
            {
                particleMaterial = new Material(shader);
                particleMaterial.name = "Runtime Soft Particle";
                particleMaterial.mainTexture = Glow.texture;
            }

            return particleMaterial;
        }
    }

    /// <summary>
    /// Material for trails and lines, with no texture set. It is shared by AddTrail, particle
    /// trails, RadialBolts, SlashArc and LightningLink.
    /// </summary>
    private static Material TrailMaterial
    {
        get
        {
            if (trailMaterial)
            {
                return trailMaterial;
            }

            Shader shader = Shader.Find("Sprites/Default") ?? Shader.Find("Legacy Shaders/Particles/Additive");
            if (shader)
            {
                trailMaterial = new Material(shader);
                trailMaterial.name = "Runtime Energy Trail";
            }

            return trailMaterial;
        }
    }

    /// <summary>
    /// Used only by BaseSmoke; it also draws with the Glow texture.
    /// </summary>
    private static Material SmokeMaterial
    {
        get
        {
            if (smokeMaterial)
            {
                return smokeMaterial;
            }

            // Alpha-blended rather than additive so the smoke stays soft and readable.
            Shader shader = Shader.Find("Legacy Shaders/Particles/Alpha Blended") ?? Shader.Find("Sprites/Default");
            if (shader)
            {
                smokeMaterial = new Material(shader);
                smokeMaterial.name = "Runtime Smoke Material";
                smokeMaterial.mainTexture = Glow.texture;
            }

            return smokeMaterial;
        }
    }

    /// <summary>
    /// Reads the font from Localization on every access instead of caching it, so each new label
    /// takes whatever font that class returns at the time.
    /// </summary>
    public static Font RuntimeFont
    {
        get { return Localization.CurrentFont; }
    }

    /// <summary>
    /// Loads from the Resources "Sprites" folder and falls back to Square when the texture is
    /// missing. Pixels per unit are set to the longer side, so the sprite's longer side is one
    /// world unit. For example, a 256×128 texture becomes 1×0.5 units, and Visual's size argument
    /// then scales it to world size.
    /// </summary>
    public static Sprite Load(string name)
    {
        if (sprites.TryGetValue(name, out Sprite cached))
        {
            return cached;
        }

        Texture2D texture = Resources.Load<Texture2D>("Sprites/" + name);
        if (!texture)
        {
            return Square;
        }

        bool highResolutionCharacter = name.StartsWith("texture_");
        // Names starting "texture_" get bilinear filtering, repeat wrapping and 8× anisotropy;
        // names starting "dragon_" get bilinear only; all others stay point-filtered for crisp
        // pixel art. These settings change the loaded texture asset itself, so they affect every
        // user of that texture.
        texture.filterMode = highResolutionCharacter || name.StartsWith("dragon_")
            ? FilterMode.Bilinear
            : FilterMode.Point;
        texture.wrapMode = highResolutionCharacter ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
        texture.anisoLevel = highResolutionCharacter ? 8 : 1;
        cached = Sprite.Create(
            texture,
            new Rect(0, 0, texture.width, texture.height),
            new Vector2(0.5f, 0.5f),
            Mathf.Max(texture.width, texture.height));
        sprites[name] = cached;
        return cached;
    }

    /// <summary>
    /// Maps Swordsman to row 0, Archer to row 1 and any other class to row 2. index picks one of
    /// the four icons in that row, so it must be 0..3 or the array access throws.
    /// </summary>
    public static Sprite SkillIcon(HeroClass heroClass, int index)
    {
        string[][] assets =
        {
            new[] { "swordsman_healing_wave", "swordsman_assault_stance", "swordsman_tenacity", "swordsman_earthquake" },
            new[] { "archer_multishot", "archer_poison", "archer_trap", "archer_piercing_arrow" },
            new[] { "mage_fireball", "mage_black_hole", "mage_freeze", "mage_flame_burst" }
        };
        int classIndex = heroClass == HeroClass.Archer ? 1 : heroClass == HeroClass.Swordsman ? 0 : 2;
        // The "skill:" prefix keeps icon entries apart from Load's entries in the shared sprite
        // cache.
        string cacheKey = "skill:" + assets[classIndex][index];
        if (sprites.TryGetValue(cacheKey, out Sprite cached))
        {
            return cached;
        }

        // Icons come from the Resources "SkillIcons" folder and, unlike Load, are always
        // bilinear-filtered.
        Texture2D texture = Resources.Load<Texture2D>("SkillIcons/" + assets[classIndex][index]);
        if (!texture)
        {
            return Square;
        }

        texture.filterMode = FilterMode.Bilinear;
        texture.wrapMode = TextureWrapMode.Clamp;
        cached = Sprite.Create(
            texture,
            new Rect(0, 0, texture.width, texture.height),
            new Vector2(0.5f, 0.5f),
            Mathf.Max(texture.width, texture.height));
        sprites[cacheKey] = cached;
        return cached;
    }

    /// <summary>
    /// Looks up VFX textures for CinematicSprite and VfxObject and sizes each one to one world unit
    /// on its longer side, just as Load does.
    /// </summary>
    private static Sprite VfxSprite(string name)
    {
        if (vfxSprites.TryGetValue(name, out Sprite cached))
        {
            return cached;
        }

        Texture2D texture = Resources.Load<Texture2D>("VFX/" + name);
        if (!texture)
        {
            // Fall back to the procedural glow if an optional asset is missing.
            return Glow;
        }

        texture.filterMode = FilterMode.Bilinear;
        texture.wrapMode = TextureWrapMode.Clamp;
        cached = Sprite.Create(
            texture,
            new Rect(0, 0, texture.width, texture.height),
            new Vector2(0.5f, 0.5f),
            Mathf.Max(texture.width, texture.height));
        vfxSprites[name] = cached;
        return cached;
    }

    /// <summary>
    /// Builds one additive material per distinct texture and caches it by texture instance. It
    /// returns null when neither shader exists, and that result is not cached, so the lookup runs
    /// again on the next call.
    /// </summary>
    private static Material VfxMaterial(Texture texture)
    {
        if (vfxMaterials.TryGetValue(texture, out Material cached))
        {
            return cached;
        }

        Shader shader = Shader.Find("Legacy Shaders/Particles/Additive") ?? Shader.Find("Sprites/Default");
        if (!shader)
        {
            return null;
        }

        cached = new Material(shader);
        cached.name = "Additive " + texture.name;
        cached.mainTexture = texture;
        vfxMaterials[texture] = cached;
        return cached;
    }

    /// <summary>
    /// Cuts a character sheet into 64×64 frames and returns 4 × framesPerDirection sprites in
    /// direction-major order, so frame f of direction d sits at d × framesPerDirection + f. A
    /// missing texture yields a one-element array holding Square, which is not cached, so callers
    /// must cope with a length of 1.
    /// </summary>
    public static Sprite[] Sheet(string name, int framesPerDirection = 8)
    {
        if (sheets.TryGetValue(name, out Sprite[] cached))
        {
            return cached;
        }

        Texture2D texture = Resources.Load<Texture2D>("Sprites/" + name);
        if (!texture)
        {
            return new[] { Square };
        }

        texture.filterMode = FilterMode.Point;
        texture.wrapMode = TextureWrapMode.Clamp;
        // Output direction d reads from source row sourceDirection[d]. Output 0 comes from row 2
        // and output 2 from row 0, while rows 1 and 3 keep their places.
        int[] sourceDirection = { 2, 1, 0, 3 };
        var list = new List<Sprite>();
        // For example, a 576-pixel-wide sheet gives 9 columns; anything narrower than 64 pixels
        // still counts as one column.
        int columns = Mathf.Max(1, texture.width / 64);

        // Taller sheets hold additional combat-pose rows; shorter attack sheets start at the top.
        bool attack = name.EndsWith("_attack");
        bool secondBlock = texture.height > 300;
        // Pixel rows are counted from the top here. Tall attack sheets start at 768, or at 1024
        // when the name contains "ranged". Tall non-attack sheets start at 512, and sheets 300
        // pixels high or less start at 0.
        int basePixelY = attack
            ? (secondBlock ? (name.Contains("ranged") ? 1024 : 768) : 0)
            : (secondBlock ? 512 : 0);
        // Non-attack sheets skip column 0, so their frames start in column 1; attack sheets start
        // in column 0.
        int frameOffset = attack ? 0 : 1;

        for (int d = 0; d < 4; d++)
        {
            for (int f = 0; f < framesPerDirection; f++)
            {
                // Clamped to the last column, so requesting more frames than exist repeats it. For
                // example, with offset 1, 8 frames and 6 columns, x runs 1, 2, 3, 4, 5, 5, 5, 5.
                int x = Mathf.Min(columns - 1, frameOffset + f);
                int pixelY = basePixelY + sourceDirection[d] * 64;
                // Converts the top-down row to Unity's bottom-up rect origin. For example, with
                // height 1344, base 512 and d = 0 (source row 2), pixelY = 640 and unityY = 1344 −
                // 640 − 64 = 640. The clamp keeps the rect inside the texture.
                int unityY = Mathf.Clamp(texture.height - pixelY - 64, 0, texture.height - 64);
                // 64 pixels per unit makes each frame one world unit square.
                list.Add(Sprite.Create(texture, new Rect(x * 64, unityY, 64, 64), new Vector2(0.5f, 0.5f), 64));
            }
        }

        cached = list.ToArray();
        sheets[name] = cached;
        return cached;
    }

    /// <summary>
    /// Creates a sprite object whose localScale is its world size. An explicit sprite name goes
    /// through Load. Otherwise substrings of the object name are checked in order, so "Projectile"
    /// or "Arrow" wins over "Fireball", "Black Hole" or "Trap", and anything else gets Square.
    /// </summary>
    public static GameObject Visual(string name, Vector2 position, Vector2 size, Color color, int order, string sprite = null)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.transform.localScale = size;
        var sr = go.AddComponent<SpriteRenderer>();
        if (!string.IsNullOrEmpty(sprite))
        {
            sr.sprite = Load(sprite);
        }
        else if (name.Contains("Projectile") || name.Contains("Arrow"))
        {
            sr.sprite = Arrow;
        }
        else if (name.Contains("Fireball") || name.Contains("Black Hole"))
        {
            sr.sprite = Glow;
        }
        else if (name.Contains("Trap"))
        {
            sr.sprite = Ring;
        }
        else
        {
            sr.sprite = Square;
        }
        sr.color = color;
        sr.sortingOrder = order;
        // Tests the sprite argument, not the object name. The chroma-key material is created once
        // on first need and shared; if the shader cannot be found, these sprites keep the default
        // material.
        if (sprite == "portal" || sprite == "base")
        {
            if (!chromaMaterial)
            {
                Shader shader = Shader.Find("DefenseMap/ChromaKeySprite");
                if (shader) chromaMaterial = new Material(shader);
            }
            if (chromaMaterial) sr.sharedMaterial = chromaMaterial;
        }
        return go;
    }

    /// <summary>
    /// Spawns a one-shot radial spark burst. Timestamps older than 1.2 s of unscaled time are
    /// dropped first; if 64 bursts remain in the window, it returns null and creates nothing, so
    /// callers must accept null. Unscaled time keeps the window moving while the game is paused.
    /// </summary>
    public static ParticleSystem Burst(Vector2 position, Color color, float radius, int count = 42, float life = 0.65f)
    {
        while (burstTimes.Count > 0 && Time.unscaledTime - burstTimes.Peek() > 1.2f)
        {
            burstTimes.Dequeue();
        }

        if (burstTimes.Count >= 64)
        {
            return null;
        }

        burstTimes.Enqueue(Time.unscaledTime);

        var go = new GameObject("Skill Particles");
        go.transform.position = position;
        var ps = go.AddComponent<ParticleSystem>();
        // AddComponent starts the new system playing with default settings, and Unity does not
        // accept a new duration while it plays, so the system is stopped and cleared before it is
        // configured.
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = ps.main;
        main.loop = false;
        main.duration = 0.1f;
        main.startLifetime = life;
        // Speed scales with radius. For example, radius 100 gives 70–130 units/s, and with the
        // default 0.65 s lifetime the sparks travel roughly 45–85 units before noise is applied.
        main.startSpeed = new ParticleSystem.MinMaxCurve(radius * 0.7f, radius * 1.3f);
        main.startSize = new ParticleSystem.MinMaxCurve(3f, 8f);
        main.startColor = color;
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        // At least 128 slots, so a small count never caps the burst below what was requested.
        main.maxParticles = Mathf.Max(128, count);
        var emission = ps.emission;
        emission.rateOverTime = 0;
        // All count particles are emitted at time 0; with rateOverTime 0, nothing else is emitted.
        emission.SetBursts(new[] { new ParticleSystem.Burst(0f, (short)count) });
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        // The emission circle is 18 % of the radius but at least 4 units, so tiny bursts do not
        // all start from one point.
        shape.radius = Mathf.Max(4f, radius * 0.18f);
        var color2 = ps.colorOverLifetime;
        color2.enabled = true;
        var gradient = new Gradient();
        // Particles begin white, reach the given colour by a quarter of their life and fade to
        // fully transparent at the end.
        gradient.SetKeys(
            new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(color, 0.25f), new GradientColorKey(color, 0.75f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0.8f, 0.45f), new GradientAlphaKey(0f, 1f) });
        color2.color = gradient;
        var trail = ps.trails;
        trail.enabled = true;
        trail.lifetime = 0.2f;
        trail.ratio = 0.6f;
        var noise = ps.noise;
        noise.enabled = true;
        noise.strength = new ParticleSystem.MinMaxCurve(radius * 0.035f, radius * 0.09f);
        noise.frequency = 0.6f;
        noise.scrollSpeed = 0.4f;
        noise.quality = ParticleSystemNoiseQuality.Medium;
        var renderer = go.GetComponent<ParticleSystemRenderer>();
        renderer.sortingOrder = 20;
        if (ParticleMaterial) renderer.sharedMaterial = ParticleMaterial;
        if (TrailMaterial) renderer.trailMaterial = TrailMaterial;
        ps.Play();
        // The extra second lets the last particles and their 0.2 s trails finish before the object
        // is removed.
        Object.Destroy(go, life + 1f);
        return ps;
    }

    /// <summary>
    /// Always leaves a blood pool. The spray is skipped once 48 sprays have started within 1.1 s,
    /// unless boss is set. Boss sprays bypass that cap but are still queued, so they count against
    /// later normal sprays.
    /// </summary>
    public static void BloodDeath(Vector2 position, float radius, bool boss = false)
    {
        float now = Time.unscaledTime;
        while (bloodBurstTimes.Count > 0 && now - bloodBurstTimes.Peek() > 1.1f)
        {
            bloodBurstTimes.Dequeue();
        }

        bool playFullSplash = boss || bloodBurstTimes.Count < 48;
        if (playFullSplash)
        {
            bloodBurstTimes.Enqueue(now);
        }

        var pool = new GameObject(boss ? "Boss Blood Pool" : "Blood Pool");
        // The random offset and rotation keep several deaths at one spot from stacking identical
        // pools.
        pool.transform.position = position + new Vector2(Random.Range(-5f, 5f), Random.Range(-4f, 3f));
        pool.transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
        var poolSprite = pool.AddComponent<SpriteRenderer>();
        poolSprite.sprite = BloodSplatter;
        poolSprite.color = boss ? new Color(0.43f, 0.008f, 0.012f, 0.9f) : new Color(0.35f, 0.006f, 0.01f, 0.82f);
        // Sorting order −4 draws the pool below units and effects.
        poolSprite.sortingOrder = -4;
        var animatedPool = pool.AddComponent<EffectBloodPool>();
        // Boss pools get 1.35× the diameter and last 12 s instead of 8 s. The tint passed in is
        // the renderer colour set just above, which EffectBloodPool then darkens and fades.
        animatedPool.Setup(radius * (boss ? 1.35f : 1f), boss ? 12f : 8f, poolSprite.color);

        if (!playFullSplash)
        {
            return;
        }

        var burst = new GameObject(boss ? "Boss Blood Spray" : "Blood Spray");
        // The spray starts above the death point, 8 units or 16 for a boss, so droplets fall back
        // down under the gravity set below.
        burst.transform.position = position + Vector2.up * (boss ? 16f : 8f);
        var particles = burst.AddComponent<ParticleSystem>();
        particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        var main = particles.main;
        main.loop = false;
        main.duration = 0.08f;
        main.startLifetime = boss ? new ParticleSystem.MinMaxCurve(0.55f, 1.15f) : new ParticleSystem.MinMaxCurve(0.35f, 0.82f);
        main.startSpeed = boss ? new ParticleSystem.MinMaxCurve(radius * 0.75f, radius * 1.85f)
            : new ParticleSystem.MinMaxCurve(radius * 0.55f, radius * 1.45f);
        main.startSize = boss ? new ParticleSystem.MinMaxCurve(7f, 19f) : new ParticleSystem.MinMaxCurve(4f, 12f);
        main.startRotation = new ParticleSystem.MinMaxCurve(0f, Mathf.PI * 2f);
        main.startColor = new ParticleSystem.MinMaxGradient(new Color(0.72f, 0.01f, 0.015f, 1f), new Color(0.25f, 0.002f, 0.005f, 1f));
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        // A gravity modifier of 0.28 pulls droplets downward along the physics gravity as they
        // fly.
        main.gravityModifier = 0.28f;
        // Random.Range with ints excludes its maximum, so normal deaths emit 24–35 droplets and
        // bosses a fixed 95. maxParticles leaves 8 spare slots.
        int count = boss ? 95 : Random.Range(24, 36);
        main.maxParticles = count + 8;

        var emission = particles.emission;
        emission.rateOverTime = 0f;
        emission.SetBursts(new[] { new ParticleSystem.Burst(0f, (short)count) });

        var shape = particles.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = boss ? 18f : 9f;
        // A radiusThickness of 0.25 emits from the outer quarter of the circle, so droplets start
        // in a ring rather than from the centre.
        shape.radiusThickness = 0.25f;

        var color = particles.colorOverLifetime;
        color.enabled = true;
        var gradient = new Gradient();
        gradient.SetKeys(
            new[]
            {
                new GradientColorKey(new Color(0.85f, 0.025f, 0.02f), 0f),
                new GradientColorKey(new Color(0.42f, 0.003f, 0.006f), 0.52f),
                new GradientColorKey(new Color(0.13f, 0f, 0.003f), 1f)
            },
            new[]
            {
                new GradientAlphaKey(1f, 0f),
                new GradientAlphaKey(0.96f, 0.55f),
                new GradientAlphaKey(0f, 1f)
            });
        color.color = gradient;

        var size = particles.sizeOverLifetime;
        size.enabled = true;
        // Droplets start at 65 % size, swell to full size at 16 % of their life, then shrink to 32
        // %.
        var sizeCurve = new AnimationCurve(
            new Keyframe(0f, 0.65f),
            new Keyframe(0.16f, 1f),
            new Keyframe(1f, 0.32f));
        size.size = new ParticleSystem.MinMaxCurve(1f, sizeCurve);

        var trail = particles.trails;
        trail.enabled = true;
        trail.ratio = boss ? 0.78f : 0.58f;
        trail.lifetime = boss ? 0.22f : 0.14f;
        trail.dieWithParticles = true;
        trail.sizeAffectsWidth = true;
        trail.inheritParticleColor = true;

        var renderer = burst.GetComponent<ParticleSystemRenderer>();
        renderer.sortingOrder = 27;
        // Stretch mode lengthens each particle along its velocity, so fast droplets look like
        // streaks.
        renderer.renderMode = ParticleSystemRenderMode.Stretch;
        renderer.velocityScale = 0.08f;
        renderer.lengthScale = 1.8f;
        if (BloodMaterial)
        {
            renderer.sharedMaterial = BloodMaterial;
            renderer.trailMaterial = BloodMaterial;
        }

        particles.Play();
        // The longest droplet life is 1.15 s (boss) or 0.82 s, plus the trail time, so these
        // destroy times let every droplet finish.
        Object.Destroy(burst, boss ? 2.3f : 1.7f);
    }
/// <summary>
/// Makes the portal bob and sets up a separate, unparented aura object that PortalEffectFollower
/// keeps on the portal in LateUpdate. The aura follows the bobbing without taking on the portal's
/// breathing scale, and it removes itself once the portal is destroyed. The aura holds looping
/// inward-drifting particles and two child rings driven by PortalPulseLoop.
/// </summary>
public static void AnimatePortal(GameObject portal, Color color, float radius, float floatHeight = 8f)
    {
        if (!portal)
        {
            return;
        }

        var portalRenderer = portal.GetComponent<SpriteRenderer>();
        var motion = portal.AddComponent<PortalFloatEffect>();
        // The random speed and phase keep several portals from bobbing in step.
        motion.Setup(floatHeight, Random.Range(1.05f, 1.4f), Random.Range(0f, Mathf.PI * 2f));

        var effect = new GameObject(portal.name + " Inward Aura");
        effect.transform.position = portal.transform.position;
        var follower = effect.AddComponent<PortalEffectFollower>();
        follower.target = portal.transform;

        var particles = effect.AddComponent<ParticleSystem>();
        particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = particles.main;
        main.loop = true;
        main.duration = 2f;
        main.startLifetime = new ParticleSystem.MinMaxCurve(1.05f, 1.75f);
        main.startSpeed = 0f;
        main.startSize = new ParticleSystem.MinMaxCurve(2.5f, 7f);
        main.startColor = new ParticleSystem.MinMaxGradient(Color.Lerp(Color.white, color, 0.25f), color);
        // Local simulation makes the particles move with the follower object and so stay with the
        // portal.
        main.simulationSpace = ParticleSystemSimulationSpace.Local;
        main.maxParticles = 96;

        var emission = particles.emission;
        // The rate scales with radius; for example, radius 100 emits 42 particles per second, with
        // maxParticles 96 as the ceiling.
        emission.rateOverTime = radius * 0.42f;
        var shape = particles.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = radius;
        shape.radiusThickness = 0.08f;

        var velocity = particles.velocityOverLifetime;
        velocity.enabled = true;
        velocity.space = ParticleSystemSimulationSpace.Local;
        // Negative radial velocity pulls particles toward the centre. At radius 100 the inward
        // speed is 58–82 units/s, which gives the gathering look.
        velocity.radial = new ParticleSystem.MinMaxCurve(-radius * 0.82f, -radius * 0.58f);
        velocity.orbitalZ = new ParticleSystem.MinMaxCurve(-2.2f, 2.2f);

        var colorModule = particles.colorOverLifetime;
        colorModule.enabled = true;
        var gradient = new Gradient();
        // Alpha is 0 at birth and at death, so particles fade in at the rim and out near the
        // centre without popping.
        gradient.SetKeys(
            new[] { new GradientColorKey(color, 0f), new GradientColorKey(Color.white, 0.72f), new GradientColorKey(color, 1f) },
            new[]
            {
                new GradientAlphaKey(0f, 0f),
                new GradientAlphaKey(0.82f, 0.22f),
                new GradientAlphaKey(1f, 0.72f),
                new GradientAlphaKey(0f, 1f)
            });
        colorModule.color = gradient;

        var size = particles.sizeOverLifetime;
        size.enabled = true;
        size.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(
            new Keyframe(0f, 0.38f),
            new Keyframe(0.35f, 1f),
            new Keyframe(1f, 0.05f)));

        var renderer = particles.GetComponent<ParticleSystemRenderer>();
        // The aura sorts two above the portal, or at 3 when the portal has no SpriteRenderer.
        renderer.sortingOrder = (portalRenderer ? portalRenderer.sortingOrder : 1) + 2;
        if (ParticleMaterial) renderer.sharedMaterial = ParticleMaterial;

        // Two rings: ring 0 is 1.9× the radius, alpha 0.34, spinning 22°/s and sorted one below
        // the portal. Ring 1 is 1.42×, alpha 0.2, spinning −31°/s, half a cycle later and sorted
        // level with the portal.
        for (int ring = 0; ring < 2; ring++)
        {
            var pulse = new GameObject("Portal Gathering Ring " + ring);
            pulse.transform.SetParent(effect.transform, false);
            var ringRenderer = pulse.AddComponent<SpriteRenderer>();
            ringRenderer.sprite = Ring;
            ringRenderer.color = new Color(color.r, color.g, color.b, ring == 0 ? 0.34f : 0.2f);
            ringRenderer.sortingOrder = (portalRenderer ? portalRenderer.sortingOrder : 1) - 1 + ring;
            var component = pulse.AddComponent<PortalPulseLoop>();
            // PortalPulseLoop rewrites the renderer colour every frame, so the alpha passed here
            // sets the ring's peak opacity.
            component.Setup(radius * (ring == 0 ? 1.9f : 1.42f), color, ring * 0.47f, ring == 0 ? 22f : -31f, ring == 0 ? 0.34f : 0.2f);
        }

        particles.Play();
    }

    public static void AddTrail(GameObject target, Color color, float width = 10f, float seconds = 0.16f)
    {
        if (!target)
        {
            return;
        }

        // Unity allows one TrailRenderer per object, so each further trail goes on a child at the
        // same spot. Any exception is only logged, so a visual failure never interrupts gameplay
        // code.
        try
        {
            if (target.GetComponent<TrailRenderer>())
            {
                var layer = new GameObject("Trail Layer");
                layer.transform.SetParent(target.transform, false);
                target = layer;
            }

            // A width of at least 0.1 and a time of at least 0.01 are enforced below. The trail
            // tapers to zero width and fades to transparent.
            var trail = target.AddComponent<TrailRenderer>();
            if (!trail)
            {
                return;
            }

            trail.time = Mathf.Max(0.01f, seconds);
            trail.startWidth = Mathf.Max(0.1f, width);
            trail.endWidth = 0f;
            // A Lerp factor of 0.3 takes only 30 % of the colour, so the head is mostly white. For
            // example, pure red gives a head colour of (1, 0.7, 0.7).
            trail.startColor = Color.Lerp(Color.white, color, 0.3f);
            trail.endColor = new Color(color.r, color.g, color.b, 0f);
            trail.sortingOrder = 19;
            // A new vertex is added only after the object moves 2 units, which keeps the vertex
            // count down on fast objects.
            trail.minVertexDistance = 2f;
            trail.numCornerVertices = 4;
            trail.numCapVertices = 4;
            Material material = TrailMaterial;
            if (material)
            {
                trail.sharedMaterial = material;
            }
        }
        catch (System.Exception exception)
        {
            Debug.LogWarning("Runtime trail skipped: " + exception.Message);
        }
    }

    /// <summary>
    /// Combines a ring pulse with a final diameter of 2 × radius, a main burst and a smaller
    /// whitish burst at 55 % of the radius. The second burst has a third of count, at least 12; for
    /// example, 64 gives 21. Either burst may be dropped by Burst's throttle while the pulse still
    /// plays.
    /// </summary>
    public static void AreaBurst(Vector2 position, Color color, float radius, int count = 64, float duration = 0.55f)
    {
        Pulse(position, color, radius, duration, 16);
        Burst(position, color, radius, count, duration * 0.85f);
        Burst(position, Color.Lerp(Color.white, color, 0.35f), radius * 0.55f, Mathf.Max(12, count / 3), duration * 0.55f);
    }

    /// <summary>
    /// Draws a VFX texture as a flashing, growing, spinning decal that removes itself after
    /// duration seconds. Its children must exist before EffectSpriteFade.Setup, which collects
    /// every child SpriteRenderer at that moment, so the glow layer has to be added first.
    /// </summary>
    public static GameObject CinematicSprite(Vector2 position, string asset, float diameter, Color tint, float duration, float rotation = 0f, float spin = 0f, int order = 15)
    {
        var visual = new GameObject("Cinematic VFX " + asset);
        visual.transform.position = position;
        visual.transform.rotation = Quaternion.Euler(0f, 0f, rotation);
        Sprite sprite = VfxSprite(asset);
        var renderer = visual.AddComponent<SpriteRenderer>();
        renderer.sprite = sprite;
        renderer.color = tint;
        renderer.sortingOrder = order;

        // A second slightly larger, additive copy anchors the texture's bright pixels.
        var glow = new GameObject("Additive Glow Layer");
        glow.transform.SetParent(visual.transform, false);
        glow.transform.localScale = Vector3.one * 1.055f;
        var glowRenderer = glow.AddComponent<SpriteRenderer>();
        glowRenderer.sprite = sprite;
        glowRenderer.color = new Color(tint.r, tint.g, tint.b, tint.a * 0.38f);
        glowRenderer.sortingOrder = order - 1;
        // If no additive shader is found, the glow layer keeps the default sprite material and
        // only its lower alpha sets it apart.
        Material material = VfxMaterial(sprite.texture);
        if (material) glowRenderer.sharedMaterial = material;

        // Setup stores the current renderer colours as the base it scales each frame, and starts
        // the object at 55 % of the diameter.
        visual.AddComponent<EffectSpriteFade>().Setup(diameter, duration, tint, spin);
        return visual;
    }

    /// <summary>
    /// Same two-layer sprite as CinematicSprite, with an additive copy 8 % larger at 42 % alpha. It
    /// has no fade component, so it lasts until the caller destroys it. Size is world size for the
    /// sprite's longer side.
    /// </summary>
    public static GameObject VfxObject(string name, string asset, Vector2 position, Vector2 size, Color tint, int order = 20)
    {
        var visual = new GameObject(name);
        visual.transform.position = position;
        visual.transform.localScale = size;
        Sprite sprite = VfxSprite(asset);
        var renderer = visual.AddComponent<SpriteRenderer>();
        renderer.sprite = sprite;
        renderer.color = tint;
        renderer.sortingOrder = order;
        var glow = new GameObject("Projectile Additive Core");
        glow.transform.SetParent(visual.transform, false);
        glow.transform.localScale = Vector3.one * 1.08f;
        var glowRenderer = glow.AddComponent<SpriteRenderer>();
        glowRenderer.sprite = sprite;
        glowRenderer.color = new Color(tint.r, tint.g, tint.b, tint.a * 0.42f);
        glowRenderer.sortingOrder = order - 1;
        Material material = VfxMaterial(sprite.texture);
        if (material) glowRenderer.sharedMaterial = material;
        return visual;
    }

    /// <summary>
    /// A quick pulse at 80 % alpha over 0.2 s, a small coloured burst and a tighter white burst;
    /// the bursts are subject to Burst's throttle.
    /// </summary>
    public static void MuzzleFlash(Vector2 position, Color color, float radius)
    {
        Pulse(position, new Color(color.r, color.g, color.b, 0.8f), radius, 0.2f, 23);
        Burst(position, color, radius, 18, 0.22f);
        Burst(position, Color.white, radius * 0.45f, 8, 0.13f);
    }

    /// <summary>
    /// Draws count jagged lines outward from the centre in local space. The base angles are evenly
    /// spaced (for example, count 4 gives 0°, 90°, 180° and 270°), each shifted by up to ±18°. The
    /// parent's EffectMultiLineFade shrinks all the lines together and destroys them.
    /// </summary>
    public static void RadialBolts(Vector2 position, Color color, float radius, int count = 5, float duration = 0.3f)
    {
        var go = new GameObject("Arcane Impact Bolts");
        go.transform.position = position;
        for (int index = 0; index < count; index++)
        {
            var bolt = new GameObject("Energy Bolt");
            bolt.transform.SetParent(go.transform, false);
            var line = bolt.AddComponent<LineRenderer>();
            line.useWorldSpace = false;
            line.positionCount = 5;
            line.startWidth = 5f;
            line.endWidth = 0.5f;
            line.numCornerVertices = 3;
            line.numCapVertices = 3;
            line.sortingOrder = 26;
            if (TrailMaterial) line.sharedMaterial = TrailMaterial;
            float angle = (360f / count * index + Random.Range(-18f, 18f)) * Mathf.Deg2Rad;
            Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            Vector2 side = new Vector2(-direction.y, direction.x);
            for (int point = 0; point < 5; point++)
            {
                float t = point / 4f;
                // The sideways jitter is up to 9 % of the radius and is scaled by (1 − t), so it
                // is largest at the centre and zero at the outer tip.
                line.SetPosition(point, direction * radius * t + side * Random.Range(-radius * 0.09f, radius * 0.09f) * (1f - t));
            }
            var gradient = new Gradient();
            gradient.SetKeys(
                new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(color, 0.35f), new GradientColorKey(color, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0.85f, 0.6f), new GradientAlphaKey(0f, 1f) });
            line.colorGradient = gradient;
        }

        // Setup collects the bolt renderers, so it must run after the loop has created them.
        go.AddComponent<EffectMultiLineFade>().Setup(duration);
    }

    /// <summary>
    /// Shows an expanding, fading ring. The Ring sprite is one unit wide, so EffectPulse growing it
    /// to radius × 2 puts the bright band at 0.76 × radius; for example, radius 100 peaks about 76
    /// units out. It returns the object so callers can rotate it or change EffectPulse.shape.
    /// </summary>
    public static GameObject Pulse(Vector2 position, Color color, float radius, float duration = 0.45f, int order = 16)
    {
        var go = new GameObject("Range Pulse");
        go.transform.position = position;
        var renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Ring;
        renderer.color = color;
        renderer.sortingOrder = order;
        go.AddComponent<EffectPulse>().Setup(radius * 2f, duration, color);
        return go;
    }

    /// <summary>
    /// Draws a 25-point arc of the given radius centred on direction and spanning angle degrees.
    /// For example, with direction right and an angle of 105°, the points run from −52.5° to +52.5°
    /// in 4.375° steps. Alpha rises to full at 28 % along the arc and falls to 0 at its end.
    /// </summary>
    public static void SlashArc(Vector2 position, Vector2 direction, float radius, Color color, float angle = 105f)
    {
        var go = new GameObject("Slash Arc");
        go.transform.position = position;
        var line = go.AddComponent<LineRenderer>();
        line.useWorldSpace = false;
        line.loop = false;
        line.positionCount = 25;
        line.startWidth = 18f;
        line.endWidth = 3f;
        line.numCornerVertices = 4;
        line.numCapVertices = 4;
        line.sortingOrder = 25;
        if (TrailMaterial) line.sharedMaterial = TrailMaterial;
        var gradient = new Gradient();
        gradient.SetKeys(
            new[] { new GradientColorKey(new Color(1f, 1f, 1f), 0f), new GradientColorKey(color, 0.45f), new GradientColorKey(color, 1f) },
            new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.28f), new GradientAlphaKey(0f, 1f) });
        line.colorGradient = gradient;
        float baseAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        for (int index = 0; index < line.positionCount; index++)
        {
            // Dividing by positionCount − 1 makes the last point land exactly on t = 1, the far
            // end of the arc.
            float t = index / (float)(line.positionCount - 1);
            float a = (baseAngle - angle * 0.5f + angle * t) * Mathf.Deg2Rad;
            line.SetPosition(index, new Vector3(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius, 0f));
        }
        go.AddComponent<EffectLineFade>().Setup(0.32f);
        // A half-alpha pulse under the slash marks its reach.
        Pulse(position, new Color(color.r, color.g, color.b, 0.5f), radius, 0.25f, 17);
    }

    /// <summary>
    /// Looping particle field whose object is destroyed duration + 0.9 s later, which is what ends
    /// the emission. With inward set, particles spawn near the rim and are pulled inward while
    /// orbiting fast, forming a vortex; otherwise they spawn across most of the area and drift
    /// slightly outward. It also fires one 0.55 s pulse.
    /// </summary>
    public static ParticleSystem Field(Vector2 position, Color color, float radius, float duration, bool inward = false)
    {
        var go = new GameObject(inward ? "Vortex Particles" : "Magic Field Particles");
        go.transform.position = position;
        var ps = go.AddComponent<ParticleSystem>();
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = ps.main;
        main.loop = true;
        main.duration = Mathf.Max(0.1f, duration);
        main.startLifetime = new ParticleSystem.MinMaxCurve(0.45f, 0.9f);
        main.startSpeed = new ParticleSystem.MinMaxCurve(0f, radius * 0.12f);
        main.startSize = new ParticleSystem.MinMaxCurve(3f, 10f);
        main.startColor = new ParticleSystem.MinMaxGradient(Color.white, color);
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 180;
        var emission = ps.emission;
        // The rate is radius / 4, kept between 20 and 80 per second. For example, radius 200 gives
        // 50, and radius 40 is raised to 20.
        emission.rateOverTime = Mathf.Clamp(radius * 0.25f, 20f, 80f);
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = radius * (inward ? 0.95f : 0.78f);
        shape.radiusThickness = inward ? 0.18f : 0.65f;
        var velocity = ps.velocityOverLifetime;
        velocity.enabled = true;
        velocity.orbitalZ = inward ? 4.5f : 1.2f;
        velocity.radial = inward ? -radius * 1.15f : radius * 0.08f;
        var colorModule = ps.colorOverLifetime;
        colorModule.enabled = true;
        var gradient = new Gradient();
        gradient.SetKeys(
            new[] { new GradientColorKey(color, 0f), new GradientColorKey(Color.white, 0.55f), new GradientColorKey(color, 1f) },
            new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(0.9f, 0.25f), new GradientAlphaKey(0f, 1f) });
        colorModule.color = gradient;
        var renderer = ps.GetComponent<ParticleSystemRenderer>();
        renderer.sortingOrder = 18;
        if (ParticleMaterial) renderer.sharedMaterial = ParticleMaterial;
        ps.Play();
        Object.Destroy(go, duration + 0.9f);
        Pulse(position, color, radius, 0.55f, 17);
        return ps;
    }

    /// <summary>
    /// Attaches a looping sparkle emitter as a child of target, with no lifetime of its own, so it
    /// lasts as long as target does. target is used without a null check. World simulation leaves
    /// each sparkle where it was emitted, which draws a wake behind a moving target.
    /// </summary>
    public static void AttachEmitter(GameObject target, Color color, float size = 5f, float rate = 22f)
    {
        var go = new GameObject("Projectile Sparkles");
        go.transform.SetParent(target.transform, false);
        go.transform.localPosition = Vector3.zero;
        var ps = go.AddComponent<ParticleSystem>();
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = ps.main;
        main.loop = true;
        main.startLifetime = new ParticleSystem.MinMaxCurve(0.12f, 0.28f);
        main.startSpeed = new ParticleSystem.MinMaxCurve(4f, 18f);
        main.startSize = new ParticleSystem.MinMaxCurve(size * 0.35f, size);
        main.startColor = new ParticleSystem.MinMaxGradient(Color.white, color);
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 70;
        var emission = ps.emission;
        emission.rateOverTime = rate;
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = Mathf.Max(1f, size * 0.35f);
        var colorModule = ps.colorOverLifetime;
        colorModule.enabled = true;
        colorModule.color = new ParticleSystem.MinMaxGradient(color, new Color(color.r, color.g, color.b, 0f));
        var renderer = ps.GetComponent<ParticleSystemRenderer>();
        renderer.sortingOrder = 21;
        if (ParticleMaterial) renderer.sharedMaterial = ParticleMaterial;
        ps.Play();
    }

    /// <summary>
    /// Grows its object from zero to size with a cubic ease-out while alpha falls linearly, then
    /// destroys the object. For example, halfway through the scale is 1 − 0.5³ = 0.875 of full size
    /// and alpha is half. It reads Time.time, so the animation freezes while the time scale is 0.
    /// </summary>
    public class EffectPulse : MonoBehaviour
    {
        private float size;
        private float duration;
        private float start;
        private Color color;
        private SpriteRenderer rendererRef;
        /// <summary>
        /// Public so callers can squash the growth on one axis; the piercing arrow wake sets it to
        /// (0.65, 1, 1).
        /// </summary>
        public Vector3 shape = Vector3.one;

        public void Setup(float finalSize, float seconds, Color tint)
        {
            size = finalSize;
            duration = Mathf.Max(0.05f, seconds);
            start = Time.time;
            color = tint;
            rendererRef = GetComponent<SpriteRenderer>();
            // Starting at scale zero avoids one full-size frame before the first Update runs.
            transform.localScale = Vector3.zero;
        }

        private void Update()
        {
            float t = (Time.time - start) / duration;
            if (t >= 1f) { Destroy(gameObject); return; }
            float eased = 1f - Mathf.Pow(1f - t, 3f);
            transform.localScale = shape * size * eased;
            if (rendererRef)
            {
                rendererRef.color = new Color(color.r, color.g, color.b, (1f - t) * color.a);
            }
        }
    }

    /// <summary>
    /// While its object lives, drops a squashed ring behind it every 0.115 s, alternating green and
    /// cyan. Every fourth ring also fires a small white burst. A near-zero travel direction falls
    /// back to +x.
    /// </summary>
    public class EffectPiercingArrowWake : MonoBehaviour
    {
        private Vector2 direction;
        private float nextRing;
        private int ringIndex;

        public void Setup(Vector2 travelDirection)
        {
            direction = travelDirection.sqrMagnitude > 0.001f
                ? travelDirection.normalized
                : Vector2.right;
            nextRing = Time.time;
        }

        private void Update()
        {
            if (Time.time < nextRing)
            {
                return;
            }

            nextRing = Time.time + 0.115f;
            // The offset behind the object cycles through 28, 36 and 44 units. For example, ring
            // index 4 gives 4 % 3 = 1, so the ring sits 36 units back with a radius of 55.
            Vector2 point = (Vector2)transform.position - direction * (28f + ringIndex % 3 * 8f);
            Color ringColor = ringIndex % 2 == 0
                ? new Color(0.45f, 1f, 0.08f, 0.58f)
                : new Color(0.16f, 0.85f, 1f, 0.48f);
            GameObject wake = Pulse(point, ringColor, 46f + ringIndex % 3 * 9f, 0.26f, 27);
            if (wake)
            {
                // The ring is rotated to the travel direction so that the 0.65 squash on its local
                // x flattens it along the path.
                wake.transform.rotation = Quaternion.Euler(0f, 0f,
                    Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
                // EffectPulse's Update grows the ring in this squashed shape.
                wake.GetComponent<EffectPulse>().shape = new Vector3(0.65f, 1f, 1f);
            }

            // The post-increment tests the old index, so bursts fire on rings 0, 4, 8 and so on.
            if ((ringIndex++ & 3) == 0)
            {
                Burst(point, Color.white, 28f, 8, 0.2f);
            }
        }
    }

    /// <summary>
    /// Same timer scheme as the arrow wake, every 0.105 s. It drops bursts alternating orange-red
    /// and yellow, with radii cycling through 30, 36 and 42 and placed 22, 29 or 36 units behind. A
    /// pulse is added on steps 0, 4, 8 and so on.
    /// </summary>
    public class EffectFireballWake : MonoBehaviour
    {
        private Vector2 direction;
        private float nextBurst;
        private int step;

        public void Setup(Vector2 travelDirection)
        {
            direction = travelDirection.sqrMagnitude > 0.001f
                ? travelDirection.normalized
                : Vector2.right;
            nextBurst = Time.time;
        }

        private void Update()
        {
            if (Time.time < nextBurst)
            {
                return;
            }

            nextBurst = Time.time + 0.105f;
            Vector2 point = (Vector2)transform.position - direction * (22f + step % 3 * 7f);
            Color wakeColor = step % 2 == 0
                ? new Color(1f, 0.28f, 0.008f, 0.72f)
                : new Color(1f, 0.78f, 0.08f, 0.65f);
            Burst(point, wakeColor, 30f + step % 3 * 6f, 10, 0.25f);
            if ((step++ & 3) == 0)
            {
                Pulse(point, new Color(1f, 0.28f, 0.01f, 0.45f), 38f, 0.24f, 27);
            }
        }
    }

    /// <summary>
    /// Shrinks a LineRenderer's width linearly to zero over the given seconds, then destroys the
    /// object. Unlike the other effects here, it sets no minimum on the duration.
    /// </summary>
    public class EffectLineFade : MonoBehaviour
    {
        private float start;
        private float duration;
        private LineRenderer line;
        public void Setup(float seconds)
        {
            duration = seconds; start = Time.time; line = GetComponent<LineRenderer>();
        }
        private void Update()
        {
            float t = (Time.time - start) / duration;
            if (t >= 1f) { Destroy(gameObject); return; }
            if (line) line.widthMultiplier = 1f - t;
        }
    }

    /// <summary>
    /// Moves its object in a straight line from where it stood at Setup to the destination. On
    /// arrival it fires a small AreaBurst there (radius 24, 18 particles, 0.25 s) and destroys
    /// itself. Duration is at least 0.05 s.
    /// </summary>
    public class EffectMover : MonoBehaviour
    {
        private Vector2 from, to;
        private float start, duration;
        private Color color;
        public void Setup(Vector2 destination, float seconds, Color tint)
        {
            from = transform.position; to = destination; duration = Mathf.Max(.05f, seconds);
            start = Time.time; color = tint;
        }
        private void Update()
        {
            float t = (Time.time - start) / duration;
            if (t >= 1f) { RuntimeVisuals.AreaBurst(to, color, 24, 18, .25f); Destroy(gameObject); return; }
            transform.position = Vector2.Lerp(from, to, t);
        }
    }

    /// <summary>
    /// Lifts its object upward while shrinking it to 30 % of its scale at Setup time, then destroys
    /// it. Speed rises from 420 to 720 units/s; over ArrowRainLaunch's 0.62 s that is about 420 ×
    /// 0.62 + 300 × 0.31 ≈ 353 units of climb.
    /// </summary>
    public class EffectSkyArrow : MonoBehaviour
    {
        private float start, duration;
        private Vector3 baseScale;
        public void Setup(float seconds)
        {
            start = Time.time; duration = seconds; baseScale = transform.localScale;
        }
        private void Update()
        {
            float t = (Time.time - start) / duration;
            if (t >= 1f) { Destroy(gameObject); return; }
            transform.position += Vector3.up * (420f + 300f * t) * Time.deltaTime;
            transform.localScale = baseScale * Mathf.Lerp(1f, .3f, t);
        }
    }

    /// <summary>
    /// Drives CinematicSprite: alpha ramps in over the first 12 % and out over the last 26 %, while
    /// scale eases from 0.55 to 1.06 of the diameter with a ±3.5 % breathing wobble. Each renderer
    /// keeps its own colour captured at Setup. For example, at t = 0.9 the alpha is 0.1 / 0.26 ≈
    /// 0.38 of the base.
    /// </summary>
    public class EffectSpriteFade : MonoBehaviour
    {
        private float diameter, duration, start, spin;
        private SpriteRenderer[] renderers;
        private Color[] colors;

        public void Setup(float size, float seconds, Color tint, float spinSpeed)
        {
            diameter = size;
            duration = Mathf.Max(.08f, seconds);
            start = Time.time;
            spin = spinSpeed;
            renderers = GetComponentsInChildren<SpriteRenderer>();
            colors = new Color[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                colors[i] = renderers[i].color;
            }
            transform.localScale = Vector3.one * diameter * .55f;
        }

        private void Update()
        {
            float t = (Time.time - start) / duration;
            if (t >= 1f) { Destroy(gameObject); return; }
            float immediateFlash = Mathf.Clamp01(t / .12f);
            float fade = Mathf.Clamp01((1f - t) / .26f);
            float breathe = 1f + Mathf.Sin(t * Mathf.PI * 5f) * .035f;
            // The sine runs 2.5 full cycles over the lifetime, so the breathing shows several
            // times while the ease-out grows the sprite.
            float scale = Mathf.Lerp(.55f, 1.06f, 1f - Mathf.Pow(1f - t, 3f)) * breathe;
            transform.localScale = Vector3.one * diameter * scale;
            transform.Rotate(0, 0, spin * Time.deltaTime);
            float alpha = Mathf.Min(immediateFlash, fade);
            for (int i = 0; i < renderers.Length; i++)
            {
                // Renderers destroyed by other code are skipped rather than touched.
                if (renderers[i])
                {
                    renderers[i].color = new Color(colors[i].r, colors[i].g, colors[i].b, colors[i].a * alpha);
                }
            }
        }
    }

    /// <summary>
    /// Same linear width fade as EffectLineFade, applied to every LineRenderer found under the
    /// object at Setup time; lines added later are not faded. Duration is at least 0.05 s.
    /// </summary>
    public class EffectMultiLineFade : MonoBehaviour
    {
        private float start, duration;
        private LineRenderer[] lines;

        public void Setup(float seconds)
        {
            start = Time.time;
            duration = Mathf.Max(.05f, seconds);
            lines = GetComponentsInChildren<LineRenderer>();
        }

        private void Update()
        {
            float t = (Time.time - start) / duration;
            if (t >= 1f) { Destroy(gameObject); return; }
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i]) lines[i].widthMultiplier = 1f - t;
            }
        }
    }

    /// <summary>
    /// Animates a blood pool: it spreads from 28 % to full size over the first 12 %, darkens to 48
    /// % brightness by 45 %, and holds its alpha until 68 % before fading out. For example, an 8 s
    /// pool finishes spreading at 0.96 s, is darkest at 3.6 s and starts fading at 5.44 s.
    /// </summary>
    public class EffectBloodPool : MonoBehaviour
    {
        private float size;
        private float duration;
        private float start;
        private Color color;
        private SpriteRenderer rendererRef;

        public void Setup(float diameter, float seconds, Color tint)
        {
            size = diameter;
            duration = Mathf.Max(0.5f, seconds);
            start = Time.time;
            color = tint;
            rendererRef = GetComponent<SpriteRenderer>();
            transform.localScale = Vector3.one * size * 0.28f;
        }

        private void Update()
        {
            float t = (Time.time - start) / duration;
            if (t >= 1f)
            {
                Destroy(gameObject);
                return;
            }

            bool sinceSpawn = t < 0.12f;
            // A cubic ease-out over the first 12 % of life, held at 1 after that.
            float spreadOnImpact = sinceSpawn ? 1f - Mathf.Pow(1f - t / 0.12f, 3f) : 1f;
            float appear = Mathf.Lerp(0.28f, 1f, spreadOnImpact);
            float dry = t < 0.68f ? 1f : Mathf.Clamp01((1f - t) / 0.32f);
            float darken = Mathf.Lerp(1f, 0.48f, Mathf.Clamp01(t / 0.45f));
            transform.localScale = Vector3.one * size * appear;
            if (rendererRef)
            {
                rendererRef.color = new Color(color.r * darken, color.g * darken, color.b * darken, color.a * dry);
            }
        }
    }

    /// <summary>
    /// Bobs the portal on a sine wave around its position at Setup and gently breathes its scale by
    /// ±2.5 %. The position is written absolutely each frame, so any other movement of the portal
    /// is overwritten while this runs.
    /// </summary>
    public class PortalFloatEffect : MonoBehaviour
    {
        private Vector3 origin;
        private Vector3 baseScale;
        private float height;
        private float speed;
        private float phase;

        public void Setup(float amplitude, float frequency, float offset)
        {
            origin = transform.position;
            baseScale = transform.localScale;
            height = amplitude;
            speed = frequency;
            phase = offset;
        }

        private void Update()
        {
            // speed multiplies Time.time inside the sine, so it is an angular rate in radians per
            // second; 1.05–1.4 gives one bob every 4.5–6 s.
            float wave = Mathf.Sin(Time.time * speed + phase);
            float breathe = 1f + Mathf.Sin(Time.time * speed * 0.72f + phase) * 0.025f;
            transform.position = origin + Vector3.up * wave * height;
            transform.localScale = baseScale * breathe;
        }
    }

    /// <summary>
    /// Copies the target's position in LateUpdate, after the target's own Update (such as
    /// PortalFloatEffect) has moved it that frame. When the target is destroyed, it destroys its
    /// own object; RedAura relies on this as well.
    /// </summary>
    public class PortalEffectFollower : MonoBehaviour
    {
        public Transform target;

        private void LateUpdate()
        {
            if (target)
            {
                transform.position = target.position;
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Loops a ring forever, growing it from 0.48 to 1.04 of the diameter in each cycle of about
    /// 1.61 s (1 / 0.62). Alpha follows sin(π × cycle), which is zero at both ends, so the wrap
    /// back to small is invisible. At cycle 0.5 the scale is 0.48 + 0.56 × 0.75 = 0.90 and the
    /// alpha is at its peak.
    /// </summary>
    public class PortalPulseLoop : MonoBehaviour
    {
        private float diameter, phase, spin, alpha;
        private Color color;
        private SpriteRenderer rendererRef;

        public void Setup(float size, Color tint, float offset, float spinSpeed, float opacity)
        {
            diameter = size;
            color = tint;
            phase = offset;
            spin = spinSpeed;
            alpha = opacity;
            rendererRef = GetComponent<SpriteRenderer>();
        }

        private void Update()
        {
            float cycle = Mathf.Repeat(Time.time * 0.62f + phase, 1f);
            float scale = Mathf.Lerp(0.48f, 1.04f, 1f - Mathf.Pow(1f - cycle, 2f));
            float fade = Mathf.Sin(cycle * Mathf.PI);
            transform.localScale = Vector3.one * diameter * scale;
            transform.Rotate(0, 0, spin * Time.deltaTime);
            if (rendererRef)
            {
                rendererRef.color = new Color(color.r, color.g, color.b, alpha * fade);
            }
        }
    }

    /// <summary>
    /// Dresses a fireball at launch: a flash, pulse and bolts at its start point, four stacked
    /// trails from wide dark red down to thin white, two additive glow children, a child plasma
    /// particle emitter and a wake component. Everything attached is a child or component of the
    /// fireball, so it goes when the fireball is destroyed.
    /// </summary>
    public static void MageFireballLaunch(GameObject fireball, Vector2 direction)
    {
        if (!fireball)
        {
            return;
        }

        Color plasma = new Color(1f, 0.78f, 0.08f);
        Color flame = new Color(1f, 0.22f, 0.005f);
        Color ember = new Color(0.72f, 0.015f, 0.005f);
        Vector2 origin = fireball.transform.position;
        MuzzleFlash(origin, flame, 112f);
        Pulse(origin, new Color(1f, 0.42f, 0.04f, 0.9f), 96f, 0.34f, 28);
        RadialBolts(origin, plasma, 86f, 14, 0.36f);
        // The first trail sits on the fireball itself if it has none yet; each later call adds a
        // child layer, as AddTrail explains.
        AddTrail(fireball, new Color(0.9f, 0.015f, 0.002f, 0.62f), 76f, 0.62f);
        AddTrail(fireball, new Color(1f, 0.22f, 0.005f, 0.84f), 48f, 0.48f);
        AddTrail(fireball, new Color(1f, 0.78f, 0.08f, 0.94f), 25f, 0.36f);
        AddTrail(fireball, Color.white, 9f, 0.25f);

        GameObject outer = new GameObject("Fireball Outer Plasma");
        outer.transform.SetParent(fireball.transform, false);
        outer.transform.localPosition = Vector3.zero;
        outer.transform.localScale = Vector3.one * 88f;
        var outerRenderer = outer.AddComponent<SpriteRenderer>();
        outerRenderer.sprite = Glow;
        outerRenderer.color = new Color(1f, 0.035f, 0.002f, 0.48f);
        outerRenderer.sortingOrder = 28;
        // Both glow children share this one additive material built for the Glow texture.
        Material additive = VfxMaterial(Glow.texture); if (additive) outerRenderer.sharedMaterial = additive;

        GameObject core = new GameObject("Fireball White Hot Core");
        core.transform.SetParent(fireball.transform, false);
        core.transform.localPosition = Vector3.zero;
        core.transform.localScale = Vector3.one * 27f;
        var coreRenderer = core.AddComponent<SpriteRenderer>();
        coreRenderer.sprite = Glow;
        coreRenderer.color = new Color(1f, 0.95f, 0.7f, 1f);
        coreRenderer.sortingOrder = 32;
        if (additive) coreRenderer.sharedMaterial = additive;

        GameObject trail = new GameObject("Fireball Plasma Particles");
        trail.transform.SetParent(fireball.transform, false);
        trail.transform.localPosition = Vector3.zero;
        var plasmaParticles = trail.AddComponent<ParticleSystem>();
        plasmaParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = plasmaParticles.main;
        main.loop = true;
        main.startLifetime = new ParticleSystem.MinMaxCurve(0.16f, 0.52f);
        main.startSpeed = new ParticleSystem.MinMaxCurve(12f, 72f);
        main.startSize = new ParticleSystem.MinMaxCurve(5f, 19f);
        main.startRotation = new ParticleSystem.MinMaxCurve(0f, Mathf.PI * 2f);
        main.startColor = new ParticleSystem.MinMaxGradient(Color.white, plasma);
        // World simulation lets the sparks fall behind the moving fireball instead of travelling
        // with it.
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 260;
        var emission = plasmaParticles.emission;
        emission.rateOverTime = 145f;
        var shape = plasmaParticles.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = 21f;
        shape.radiusThickness = 0.78f;
        var noise = plasmaParticles.noise;
        noise.enabled = true;
        noise.strength = 24f;
        noise.frequency = 1.3f;
        noise.scrollSpeed = 2.2f;
        var colorModule = plasmaParticles.colorOverLifetime;
        colorModule.enabled = true;
        var gradient = new Gradient();
        gradient.SetKeys(
            new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(plasma, 0.22f), new GradientColorKey(flame, 0.58f), new GradientColorKey(ember, 1f) },
            new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.06f), new GradientAlphaKey(0.92f, 0.55f), new GradientAlphaKey(0f, 1f) });
        colorModule.color = gradient;
        var size = plasmaParticles.sizeOverLifetime;
        size.enabled = true;
        // Sparks pop from 25 % to full size within 18 % of their life, then dwindle to 5 %.
        size.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(
            new Keyframe(0f, 0.25f), new Keyframe(0.18f, 1f), new Keyframe(1f, 0.05f)));
        var renderer = plasmaParticles.GetComponent<ParticleSystemRenderer>();
        renderer.sortingOrder = 31;
        renderer.renderMode = ParticleSystemRenderMode.Stretch;
        renderer.velocityScale = 0.08f;
        renderer.lengthScale = 2.2f;
        if (ParticleMaterial) renderer.sharedMaterial = ParticleMaterial;
        var trailModule = plasmaParticles.trails;
        trailModule.enabled = true;
        trailModule.ratio = 0.78f;
        trailModule.lifetime = 0.2f;
        trailModule.dieWithParticles = true;
        if (TrailMaterial) renderer.trailMaterial = TrailMaterial;
        plasmaParticles.Play();

        // The wake uses direction to place its bursts behind the fireball.
        fireball.AddComponent<EffectFireballWake>().Setup(direction);
    }

    /// <summary>
    /// Three counter-spinning copies of the same explosion texture shrink in size and life from the
    /// outside in. For example, radius 100 gives diameters of 250, 195 and 135 lasting 1.05, 0.86
    /// and 0.64 s. Bursts, bolts, two pulses, a short outward field and a wide white slash along
    /// direction are layered over them.
    /// </summary>
    public static void MageFireballImpact(Vector2 position, float radius, Vector2 direction)
    {
        Color fire = new Color(1f, 0.72f, 0.05f);
        Color flame = new Color(1f, 0.18f, 0.005f);
        Color ember = new Color(0.72f, 0.01f, 0.002f);
        float initial = Random.Range(0f, 360f);
        CinematicSprite(position, "aaa_fire_explosion", radius * 2.5f, Color.white, 1.05f, initial, 32f, 35);
        CinematicSprite(position, "aaa_fire_explosion", radius * 1.95f, new Color(1f, 0.32f, 0.015f, 0.82f), 0.86f, -initial * 0.45f, -48f, 34);
        CinematicSprite(position, "aaa_fire_explosion", radius * 1.35f, new Color(1f, 0.82f, 0.18f, 0.92f), 0.64f, initial * 0.3f, 72f, 36);
        AreaBurst(position, flame, radius * 1.08f, 185, 0.95f);
        Burst(position, Color.white, radius * 0.72f, 72, 0.42f);
        RadialBolts(position, fire, radius * 1.22f, 22, 0.72f);
        Pulse(position, new Color(1f, 0.92f, 0.62f, 0.98f), radius * 0.72f, 0.22f, 38);
        Pulse(position, new Color(ember.r, ember.g, ember.b, 0.82f), radius * 1.35f, 0.78f, 29);
        Field(position, new Color(1f, 0.16f, 0.005f, 0.68f), radius * 0.82f, 0.72f, false);
        SlashArc(position, direction, radius * 0.72f, Color.white, 150f);
    }

    /// <summary>
    /// Dresses a piercing arrow at launch with a flash, four trails, a sparkle emitter, a white
    /// additive core, world-space wind particles and a wake. All of them are children or components
    /// of the arrow, so they go with it.
    /// </summary>
    public static void PiercingArrowLaunch(GameObject arrow, Vector2 direction)
    {
        if (!arrow)
        {
            return;
        }

        Color energy = new Color(0.48f, 1f, 0.04f);
        Color cyan = new Color(0.16f, 0.92f, 1f);
        Color gold = new Color(1f, 0.82f, 0.12f);
        Vector2 origin = arrow.transform.position;
        MuzzleFlash(origin, energy, 110f);
        Pulse(origin, new Color(0.7f, 1f, 0.25f, 0.88f), 92f, 0.32f, 28);
        RadialBolts(origin, Color.white, 78f, 12, 0.32f);
        AddTrail(arrow, new Color(0.32f, 1f, 0.08f, 0.68f), 116f, 0.62f);
        AddTrail(arrow, new Color(0.12f, 0.86f, 1f, 0.82f), 58f, 0.82f);
        AddTrail(arrow, Color.white, 17f, 1.02f);
        AddTrail(arrow, gold, 7f, 1.18f);
        AttachEmitter(arrow, energy, 12f, 105f);

        var core = new GameObject("Piercing Arrow White Core");
        core.transform.SetParent(arrow.transform, false);
        core.transform.localPosition = Vector3.zero;
        // Local scale 0.82 × 0.28 makes a slim copy of the Arrow sprite, which points along +x,
        // inside the arrow's own transform.
        core.transform.localScale = new Vector3(0.82f, 0.28f, 1f);
        var sprite = core.AddComponent<SpriteRenderer>();
        sprite.sprite = Arrow;
        sprite.color = Color.white;
        sprite.sortingOrder = 32;
        Material additive = VfxMaterial(Arrow.texture); if (additive) sprite.sharedMaterial = additive;

        var wind = new GameObject("Piercing Arrow Wind Particles");
        wind.transform.SetParent(arrow.transform, false);
        wind.transform.localPosition = Vector3.zero;
        var particles = wind.AddComponent<ParticleSystem>();
        particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = particles.main;
        main.loop = true;
        main.startLifetime = new ParticleSystem.MinMaxCurve(0.18f, 0.48f);
        main.startSpeed = new ParticleSystem.MinMaxCurve(14f, 62f);
        main.startSize = new ParticleSystem.MinMaxCurve(4f, 13f);
        main.startRotation = new ParticleSystem.MinMaxCurve(0f, Mathf.PI * 2f);
        main.startColor = new ParticleSystem.MinMaxGradient(Color.white, cyan);
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 240;
        var emission = particles.emission;
        emission.rateOverTime = 115f;
        var shape = particles.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = 28f;
        shape.radiusThickness = 0.75f;
        var noise = particles.noise;
        noise.enabled = true;
        noise.strength = 18f;
        noise.frequency = 1.1f;
        noise.scrollSpeed = 1.8f;
        var colorModule = particles.colorOverLifetime;
        colorModule.enabled = true;
        var gradient = new Gradient();
        gradient.SetKeys(
            new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(energy, 0.4f), new GradientColorKey(cyan, 1f) },
            new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.08f), new GradientAlphaKey(0.7f, 0.55f), new GradientAlphaKey(0f, 1f) });
        colorModule.color = gradient;
        var trailModule = particles.trails;
        trailModule.enabled = true;
        trailModule.ratio = 0.82f;
        trailModule.lifetime = 0.24f;
        trailModule.dieWithParticles = true;
        var renderer = particles.GetComponent<ParticleSystemRenderer>();
        renderer.sortingOrder = 29;
        renderer.renderMode = ParticleSystemRenderMode.Stretch;
        renderer.velocityScale = 0.09f;
        renderer.lengthScale = 2.8f;
        if (ParticleMaterial) renderer.sharedMaterial = ParticleMaterial;
        if (TrailMaterial) renderer.trailMaterial = TrailMaterial;
        particles.Play();

        arrow.AddComponent<EffectPiercingArrowWake>().Setup(direction);
    }

    /// <summary>
    /// side is perpendicular to direction and the slash is offset 8 × its length sideways, so
    /// direction is expected to be unit length.
    /// </summary>
    public static void PiercingArrowImpact(Vector2 position, Vector2 direction)
    {
        Color energy = new Color(0.52f, 1f, 0.08f);
        Color cyan = new Color(0.18f, 0.88f, 1f);
        Vector2 side = new Vector2(-direction.y, direction.x);
        AreaBurst(position, energy, 58f, 48, 0.32f);
        Pulse(position, new Color(0.8f, 1f, 0.4f, 0.95f), 72f, 0.28f, 33);
        RadialBolts(position, cyan, 68f, 9, 0.3f);
        SlashArc(position - side * 8f, direction, 44f, Color.white, 78f);
    }

    /// <summary>
    /// A larger version of the impact, with an 92-unit area burst, a 118-unit pulse, 16 bolts and a
    /// 110° slash, for the arrow's final hit.
    /// </summary>
    public static void PiercingArrowFinish(Vector2 position, Vector2 direction)
    {
        Color energy = new Color(0.5f, 1f, 0.08f);
        Color cyan = new Color(0.2f, 0.86f, 1f);
        AreaBurst(position, energy, 92f, 72, 0.48f);
        Pulse(position, new Color(0.72f, 1f, 0.3f, 0.9f), 118f, 0.5f, 31);
        RadialBolts(position, cyan, 105f, 16, 0.46f);
        SlashArc(position, direction, 76f, Color.white, 110f);
    }

    /// <summary>
    /// For melee, plays a slash at the origin and a burst at the target and returns null. For
    /// ranged, it returns a two-layer projectile at the origin, turned to face the target, with a
    /// trail and sparkles; the caller moves and destroys it. Both object names contain
    /// "Projectile", so Visual gives them the Arrow sprite.
    /// </summary>
    public static GameObject EnemyStrike(Vector2 origin, Vector2 target, Color color, bool ranged)
    {
        Vector2 direction = (target - origin).normalized;
        if (!ranged)
        {
            SlashArc(origin, direction, 48f, color, 80f);
            Burst(target, color, 24f, 12, 0.2f);
            return null;
        }

        GameObject go = Visual("Enemy Ranged Projectile", origin, new Vector2(32f, 11f),
            new Color(color.r, color.g, color.b, 0.38f), 20);
        GameObject core = Visual("Projectile Core", origin, new Vector2(25f, 7f),
            Color.Lerp(color, Color.white, 0.42f), 21);
        core.transform.SetParent(go.transform, false);
        core.transform.localPosition = Vector3.zero;
        // Setting transform.right turns the +x-pointing sprite toward the target.
        go.transform.right = direction;
        AddTrail(go, color, 12f, 0.28f);
        AttachEmitter(go, color, 4f, 24f);
        return go;
    }

    /// <summary>
    /// Draws a jagged 9-point bolt between two world points, fading out over the given duration,
    /// with a burst where it lands.
    /// </summary>
    public static void LightningLink(Vector2 from, Vector2 to, Color color, float duration = 0.22f)
    {
        var go = new GameObject("Lightning Chain Link");
        var line = go.AddComponent<LineRenderer>();
        line.useWorldSpace = true;
        line.positionCount = 9;
        line.startWidth = 8f;
        line.endWidth = 2f;
        line.numCornerVertices = 4;
        line.numCapVertices = 4;
        line.sortingOrder = 29;
        if (TrailMaterial) line.sharedMaterial = TrailMaterial;
        Vector2 across = to - from;
        // A normal of the from→to segment; when the points almost coincide, up is used instead,
        // avoiding normalizing a zero vector.
        Vector2 normal = across.sqrMagnitude > 0.001f ? new Vector2(-across.y, across.x).normalized : Vector2.up;
        for (int index = 0; index < 9; index++)
        {
            float t = index / 8f;
            // sin(πt) is 0 at both ends and 1 in the middle, so the endpoints stay exact while the
            // middle point may stray up to 9 units.
            float zigzag = Mathf.Sin(t * Mathf.PI);
            line.SetPosition(index, Vector2.Lerp(from, to, t) + normal * Random.Range(-9f, 9f) * zigzag);
        }
        var gradient = new Gradient();
        gradient.SetKeys(
            new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(color, 0.35f), new GradientColorKey(new Color(0.1f, 0.45f, 1f), 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0.9f, 0.72f), new GradientAlphaKey(0f, 1f) });
        line.colorGradient = gradient;
        go.AddComponent<EffectLineFade>().Setup(duration);
        Burst(to, color, 24f, 16, 0.22f);
    }

    /// <summary>
    /// Marks the target area for 1.15 s with a pulse, field, bolts and a tinted sigil, while a sky
    /// arrow rises and shrinks from the origin. The falling volley itself is played separately by
    /// ArrowRainImpact.
    /// </summary>
    public static void ArrowRainLaunch(Vector2 origin, Vector2 target, float radius)
    {
        Color green = new Color(0.55f, 1f, 0.12f);
        MuzzleFlash(origin, green, 72f);
        Pulse(target, new Color(0.58f, 1f, 0.16f, 0.9f), radius, 1.15f, 13);
        Field(target, new Color(0.45f, 1f, 0.1f, 0.75f), radius, 1.15f, false);
        RadialBolts(target, new Color(0.7f, 1f, 0.3f), radius * 0.72f, 16, 0.85f);
        CinematicSprite(target, "aaa_ice_sigil", radius * 1.55f, new Color(0.5f, 1f, 0.12f, 0.65f), 1.15f, 0f, 38f, 14);

        // The name contains "Arrow", so Visual picks the procedural Arrow sprite, and setting
        // transform.right to up points it skyward.
        GameObject arrow = Visual("Arrow Rain Sky Arrow", origin, new Vector2(54f, 16f), new Color(0.72f, 1f, 0.22f), 28);
        arrow.transform.right = Vector2.up;
        AddTrail(arrow, new Color(0.55f, 1f, 0.12f), 14f, 0.28f);
        AttachEmitter(arrow, new Color(0.55f, 1f, 0.12f), 4f, 24f);
        arrow.AddComponent<EffectSkyArrow>().Setup(0.62f);
    }

    /// <summary>
    /// Emits 70 streaks at once from a disc 260 units above the point, with no start speed; the
    /// velocity module drives them down at 410–520 units/s. For example, 460 units/s over a 0.565 s
    /// life covers the 260-unit drop, so most streaks end near the ground. Area burst, bolts and a
    /// pulse mark the landing zone.
    /// </summary>
    public static void ArrowRainImpact(Vector2 point, float radius)
    {
        var rain = new GameObject("Arrow Rain Projectiles");
        rain.transform.position = point + Vector2.up * 260f;
        var ps = rain.AddComponent<ParticleSystem>();
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = ps.main;
        main.loop = false;
        main.duration = 0.08f;
        main.startLifetime = new ParticleSystem.MinMaxCurve(0.5f, 0.72f);
        main.startSpeed = 0f;
        main.startSize = new ParticleSystem.MinMaxCurve(18f, 34f);
        // A start rotation of −π/2 turns the streaks to match the downward fall.
        main.startRotation = -Mathf.PI * 0.5f;
        main.startColor = new ParticleSystem.MinMaxGradient(Color.white, new Color(0.5f, 1f, 0.12f));
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 90;
        var emission = ps.emission;
        emission.rateOverTime = 0f;
        emission.SetBursts(new[] { new ParticleSystem.Burst(0f, (short)70) });
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = radius * 0.88f;
        shape.radiusThickness = 1f;
        var vel = ps.velocityOverLifetime;
        vel.enabled = true;
        vel.space = ParticleSystemSimulationSpace.World;
        vel.y = new ParticleSystem.MinMaxCurve(-520f, -410f);
        var color = ps.colorOverLifetime;
        color.enabled = true;
        color.color = new ParticleSystem.MinMaxGradient(
            new Color(0.85f, 1f, 0.45f, 1f), new Color(0.28f, 0.85f, 0.05f, 0f));
        var renderer = ps.GetComponent<ParticleSystemRenderer>();
        renderer.sortingOrder = 30;
        renderer.renderMode = ParticleSystemRenderMode.Stretch;
        renderer.velocityScale = 0.06f;
        renderer.lengthScale = 3f;
        Material additive = VfxMaterial(Arrow.texture);
        if (additive) renderer.sharedMaterial = additive;
        ps.Play();
        Object.Destroy(rain, 1.5f);

        AreaBurst(point, new Color(0.5f, 1f, 0.12f), radius, 125, 0.72f);
        RadialBolts(point, new Color(0.62f, 1f, 0.2f), radius, 10, 0.55f);
        Pulse(point, new Color(0.8f, 1f, 0.45f, 0.9f), radius * 1.18f, 0.7f, 31);
    }

    /// <summary>
    /// Trap set-up visuals at a fixed radius of 150: a 5 s inward vortex field and a 5 s tinted
    /// black-hole decal, plus an opening pulse, bolts and burst.
    /// </summary>
    public static void ArcherTrapVfx(Vector2 point)
    {
        Pulse(point, new Color(0.35f, 1f, 0.08f, 0.8f), 150f, 0.7f, 14);
        Field(point, new Color(0.45f, 1f, 0.08f, 0.65f), 150f, 5f, true);
        RadialBolts(point, new Color(0.72f, 1f, 0.35f), 150f, 12, 0.65f);
        CinematicSprite(point, "aaa_black_hole", 110f, new Color(0.3f, 0.9f, 0.05f, 0.42f), 5f, 0f, 45f, 15);
        Burst(point, Color.white, 55f, 35, 0.42f);
    }

    /// <summary>
    /// Trap trigger visuals at the same 150 radius, so they line up with the set-up field.
    /// </summary>
    public static void ArcherTrapImpact(Vector2 point)
    {
        Color green = new Color(0.55f, 1f, 0.1f);
        AreaBurst(point, green, 150, 120, 0.78f);
        RadialBolts(point, new Color(0.75f, 1f, 0.38f), 150f, 20, 0.8f);
        Pulse(point, new Color(0.7f, 1f, 0.25f, 0.95f), 150f, 0.8f, 30);
        Burst(point, Color.white, 90, 45, 0.35f);
    }

    /// <summary>
    /// Wraps the target in rising red sparks for duration seconds. The aura follows the target
    /// through PortalEffectFollower and is destroyed at duration + 0.8 s, or earlier if the target
    /// goes.
    /// </summary>
    public static void RedAura(GameObject target, float duration)
    {
        if (!target)
        {
            return;
        }

        var go = new GameObject("Assault Red Aura");
        go.transform.position = target.transform.position;
        var follower = go.AddComponent<PortalEffectFollower>();
        follower.target = target.transform;
        var ps = go.AddComponent<ParticleSystem>();
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = ps.main;
        main.loop = true;
        main.duration = duration;
        main.startLifetime = new ParticleSystem.MinMaxCurve(0.3f, 0.72f);
        main.startSpeed = new ParticleSystem.MinMaxCurve(35f, 95f);
        main.startSize = new ParticleSystem.MinMaxCurve(4f, 13f);
        main.startColor = new ParticleSystem.MinMaxGradient(new Color(1f, 0.8f, 0.3f), new Color(1f, 0.015f, 0.005f));
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 180;
        var emission = ps.emission;
        emission.rateOverTime = 48f;
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = 24f;
        shape.radiusThickness = 0.75f;
        var velocity = ps.velocityOverLifetime;
        velocity.enabled = true;
        // Upward velocity on top of the random start speed makes the sparks rise like heat.
        velocity.y = new ParticleSystem.MinMaxCurve(25f, 85f);
        velocity.orbitalZ = new ParticleSystem.MinMaxCurve(-1.6f, 1.6f);
        var color = ps.colorOverLifetime;
        color.enabled = true;
        var gradient = new Gradient();
        gradient.SetKeys(
            new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(new Color(1f, 0.08f, 0.01f), 0.3f), new GradientColorKey(new Color(0.45f, 0f, 0f), 1f) },
            new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.14f), new GradientAlphaKey(0.75f, 0.65f), new GradientAlphaKey(0f, 1f) });
        color.color = gradient;
        var trail = ps.trails;
        trail.enabled = true;
        trail.ratio = 0.55f;
        trail.lifetime = 0.16f;
        var renderer = ps.GetComponent<ParticleSystemRenderer>();
        renderer.sortingOrder = 27;
        if (ParticleMaterial) renderer.sharedMaterial = ParticleMaterial;
        if (TrailMaterial) renderer.trailMaterial = TrailMaterial;
        ps.Play();
        Object.Destroy(go, duration + 0.8f);
    }

    /// <summary>
    /// Starts a looping smoke plume 58 units above the position. It has no destroy timer, so it
    /// runs until its object is destroyed elsewhere.
    /// </summary>
    public static void BaseSmoke(Vector2 position)
    {
        // Keep the smoke low and readable. Large translucent fog will quickly cover units.
        var go = new GameObject("Base Dynamic Smoke");
        go.transform.position = position + new Vector2(0f, 58f);
        var ps = go.AddComponent<ParticleSystem>();
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = ps.main;
        main.loop = true;
        main.duration = 4f;
        main.startLifetime = new ParticleSystem.MinMaxCurve(2.4f, 4.2f);
        main.startSpeed = new ParticleSystem.MinMaxCurve(7f, 18f);
        main.startSize = new ParticleSystem.MinMaxCurve(18f, 38f);
        main.startRotation = new ParticleSystem.MinMaxCurve(0f, Mathf.PI * 2f);
        main.startColor = new ParticleSystem.MinMaxGradient(new Color(0.17f, 0.18f, 0.18f, 0.48f), new Color(0.42f, 0.38f, 0.32f, 0.28f));
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 80;
        var emission = ps.emission; emission.rateOverTime = 9f;
        var shape = ps.shape; shape.shapeType = ParticleSystemShapeType.Circle; shape.radius = 30f; shape.radiusThickness = 0.7f;
        var velocity = ps.velocityOverLifetime; velocity.enabled = true; velocity.y = new ParticleSystem.MinMaxCurve(18f, 35f); velocity.x = new ParticleSystem.MinMaxCurve(-8f, 8f);
        var noise = ps.noise; noise.enabled = true; noise.strength = 22f; noise.frequency = 0.35f; noise.scrollSpeed = 0.25f;
        // Puffs grow from 45 % size to 145 % over their life, so the smoke spreads as it rises.
        var size = ps.sizeOverLifetime; size.enabled = true; size.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(
            new Keyframe(0f, 0.45f), new Keyframe(0.55f, 1f), new Keyframe(1f, 1.45f)));
        var color = ps.colorOverLifetime; color.enabled = true;
        var gradient = new Gradient();
        gradient.SetKeys(
            new[] { new GradientColorKey(new Color(0.42f, 0.39f, 0.34f), 0f), new GradientColorKey(new Color(0.2f, 0.21f, 0.2f), 0.6f), new GradientColorKey(new Color(0.1f, 0.11f, 0.11f), 1f) },
            new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(0.6f, 0.16f), new GradientAlphaKey(0.34f, 0.65f), new GradientAlphaKey(0f, 1f) });
        color.color = gradient;
        var renderer = ps.GetComponent<ParticleSystemRenderer>();
        renderer.sortingOrder = 3;
        // Normal alpha smoke cannot form a bloom or bright halo. This keeps it grounded.
        if (SmokeMaterial) renderer.sharedMaterial = SmokeMaterial;
        ps.Play();
    }

    /// <summary>
    /// Creates a centred, bold world-space text label with a LocalizedTextMesh component. It sorts
    /// at 1000 so it draws above every effect here, whose sorting orders stay below 40.
    /// </summary>
    public static TextMesh WorldLabel(string name, Vector2 position, string value, Color color, int size = 28)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        var mesh = go.AddComponent<TextMesh>();
        go.AddComponent<LocalizedTextMesh>();
        mesh.font = RuntimeFont;
        mesh.text = value;
        mesh.fontSize = size;
        mesh.characterSize = 0.55f;
        mesh.anchor = TextAnchor.MiddleCenter;
        mesh.alignment = TextAlignment.Center;
        mesh.color = color;
        var renderer = go.GetComponent<MeshRenderer>();
        // TextMesh draws glyphs from its font's own material, so the renderer takes that material
        // to match the font set above.
        renderer.sharedMaterial = RuntimeFont.material;
        renderer.sortingOrder = 1000;
        mesh.fontStyle = FontStyle.Bold;
        mesh.characterSize = 0.72f;
        return mesh;
    }

}
}
