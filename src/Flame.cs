/*
 * Tracks one flame's fuel and its size, where the size eases toward the current form's target, and
 * turns both into visuals. The caller advances it with Step each frame: Step moves size toward the
 * form, drains or refuels fuel, and kills the flame when fuel hits zero. Warm and Cold set
 * one-step modifiers that Step uses and then resets, so they must be called before Step within the
 * same frame. LateUpdate then maps size, fuel and wind onto the sprite, the light, the lean and
 * the spark rate. Fx emits sparks and steam through the particle systems registered in Awake.
 */
using UnityEngine;

public class Flame : MonoBehaviour
{
    public enum Form { Small, Normal, Big }

    public const float SmallSize = 0.2f, NormalSize = 0.6f, BigSize = 1f;
    /// <summary>
    /// BigAt and SmallBelow test the eased size, not the form. Brightness falls once fuel drops
    /// below DimFuel. Weak rises once fuel drops below GuttersBelow, which is also the refuel rate
    /// per second while warm.
    /// </summary>
    public const float BigAt = 0.8f, SmallBelow = 0.3f, DimFuel = 0.6f, GuttersBelow = 0.25f;

    public static float SizeOf(Form f) => f switch
    {
        Form.Small => SmallSize,
        Form.Big => BigSize,
        _ => NormalSize,
    };
    /// <summary>
    /// Drain per second grows with size: Small 0.012 + 0.008 = 0.02, Big 0.052.
    /// </summary>
    public static float DrainAt(float s) => 0.012f + 0.04f * s;
    /// <summary>
    /// Size 0.6 gives (10 + 9.6) / 64 ≈ 0.306, and size 1 gives 26 / 64 ≈ 0.406.
    /// </summary>
    public static float RadiusOf(float s) => (10f + 16f * s) / 64f;

    public static Flame I;

    [Range(0, 1f)] public float fuel = 0.8f;
    [System.NonSerialized] public float size = NormalSize;                /// REAL size, read by physics
    public Form CurrentForm { get; private set; } = Form.Normal;
    public bool Dead { get; private set; }
    public event System.Action Died;

    public bool IsBig => size >= BigAt;
    public bool IsSmall => size < SmallBelow;

    public float Radius => RadiusOf(size);
    public float DrainRate => DrainAt(size);
    /// <summary>
    /// Fuel 0.3 gives Lerp(0.2, 1, 0.5) = 0.6, and any fuel of 0.6 or more gives full brightness.
    /// </summary>
    public float Brightness => Mathf.Lerp(SmallSize, 1f, Mathf.Clamp01(fuel / DimFuel));
    /// <summary>
    /// Weak is 0 at fuel 0.25 or above and 1 at empty. Fuel 0.1 gives 0.6.
    /// </summary>
    public float Weak => Mathf.Clamp01(1f - fuel / GuttersBelow);

    public Light flameLight;
    public Transform visual;
    public ParticleSystem sparks, steam;
    public float wind;
    bool warm;
    float cold = 1f, lean;
    Billboard visBoard;
    SpriteRenderer visSr;

    void Awake()
    {
        // The Flame that awoke last becomes I, and its particle systems become the ones Fx uses.
        I = this;
        Fx.SparksPS = sparks;
        Fx.SteamPS = steam;
        if (visual)
        {
            visBoard = visual.GetComponent<Billboard>();
            visSr = visual.GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// Reaching zero through Add kills the flame with the default death sound.
    /// </summary>
    public void Add(float v) { fuel = Mathf.Clamp01(fuel + v); if (fuel <= 0) Kill(); }
    /// <summary>
    /// Steam comes from the bottom edge of the flame on about half of the calls.
    /// </summary>
    public void Burn(float perSecond, float dt) { Add(-perSecond * dt); if (Random.value < 0.5f) Fx.Steam(transform.position + Vector3.down * Radius, 1); }
    public void Warm() => warm = true;

    /// Drain multiplier for this step; the largest one asked for is kept.
    public void Cold(float mult) => cold = Mathf.Max(cold, mult);

    /// Change forms one step. The sound is keyed to the new form and only
    /// plays when the form actually changes.
    public void StepForm(int d)
    {
        Form prev = CurrentForm;
        // The clamp keeps the index within 0..2, so stepping down from Small stays Small and plays
        // no sound.
        CurrentForm = (Form)Mathf.Clamp((int)prev + d, 0, 2);
        if (CurrentForm != prev) GameAudio.Play(CurrentForm == Form.Big ? Snd.GrowBig : CurrentForm == Form.Small ? Snd.GrowSmall : Snd.GrowNormal);
    }
    /// <summary>
    /// Unlike StepForm, this snaps size at once instead of letting Step ease it.
    /// </summary>
    public void SetForm(Form f) { CurrentForm = f; size = SizeOf(f); }

    /// Surrender: the flame goes out quietly, with no sound and no Died event.
    public void Surrender()
    {
        if (Dead) return;
        Dead = true;
        fuel = 0;
    }

    public void Step(float dt)
    {
        if (Dead) return;
        // Size moves at 4 per second, so Normal to Big (a change of 0.4) takes 0.1 s.
        size = Mathf.MoveTowards(size, SizeOf(CurrentForm), 4 * dt);
        // Being warm replaces the drain for this step entirely, and Cold's multiplier is ignored
        // then.
        fuel += warm ? GuttersBelow * dt : -DrainRate * cold * dt;
        cold = 1f;                                 /// the mult was this frame's
        warm = false;
        fuel = Mathf.Clamp01(fuel);
        if (fuel <= 0) Kill();
    }

    public void Kill(Snd sound = Snd.Death)
    {
        if (Dead) return;
        Dead = true;
        fuel = 0;
        Fx.Steam(transform.position, 8);
        GameAudio.Play(sound, transform.position);
        Died?.Invoke();
    }

    public void Revive(float f) { fuel = f; Dead = false; SetForm(Form.Normal); }

    void LateUpdate() => Apply();

    public void Apply()
    {
        float w = Weak, brt = Brightness;
        float flick = 1f - w * 0.75f * Mathf.PerlinNoise(Time.time * 22, 3.7f);
        if (visual)
        {
            visual.gameObject.SetActive(!Dead);
            /// The visual follows size as it eases toward the form.
            visual.localScale = Vector3.one * (Radius * 4.8f) * (0.95f + 0.05f * Mathf.Sin(Time.time * 18)) * (1f - 0.15f * w * Mathf.PerlinNoise(Time.time * 17, 9));
            Color c = Color.Lerp(Color.white, new Color(0.75f, 0.12f, 0.08f), w);
            if (visSr)
            {
                float l = brt * flick;
                visSr.color = new Color(c.r * l, c.g * l, c.b * l);
            }
        }
        if (flameLight)
        {
            flameLight.enabled = !Dead;
            flameLight.range = 3f + 11f * size;
            flameLight.intensity = Mathf.Lerp(1.5f, 14f, size) * brt * flick * (1f + 0.04f * Mathf.Sin(Time.time * 13));
            flameLight.color = Color.Lerp(new Color(1f, 0.6f, 0.25f), new Color(0.7f, 0.08f, 0.04f), w);
        }
        // The exponential factor keeps the smoothing independent of frame rate. Wind 3 targets -18
        // degrees, limited to ±40.
        lean = Mathf.Lerp(lean, Mathf.Clamp(-wind * 6f, -40f, 40f), 1f - Mathf.Exp(-12f * Time.deltaTime));
        if (visBoard) visBoard.roll = lean;
        if (sparks)
        {
            var e = sparks.emission;
            // A full-size flame with plenty of fuel emits 32 sparks per second. A fully weak flame
            // emits a quarter of that.
            e.rateOverTime = Dead ? 0 : (12f + 20f * size) * Mathf.Lerp(1f, GuttersBelow, w);
            var f = sparks.forceOverLifetime;
            f.enabled = true;
            f.x = new ParticleSystem.MinMaxCurve(wind * 2.5f);
        }
    }
}

public static class Fx
{
    public static ParticleSystem SparksPS, SteamPS;

    public static void Spark(Vector3 p, int n, float speed = 2.5f) => Emit(SparksPS, p, n, speed, 1f);
    public static void Steam(Vector3 p, int n) => Emit(SteamPS, p, n, 0.8f, 0.2f);

    static void Emit(ParticleSystem ps, Vector3 p, int n, float speed, float up)
    {
        if (!ps) return;
        var v = new ParticleSystem.EmitParams();
        for (int i = 0; i < n; i++)
        {
            v.position = p;
            v.velocity = Random.insideUnitSphere * speed + Vector3.up * speed * up;
            // Zeroing z keeps the particles in the play plane.
            v.velocity = new Vector3(v.velocity.x, v.velocity.y, 0);
            ps.Emit(v, 1);
        }
    }
}
