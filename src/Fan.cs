using UnityEngine;

/// <summary>
/// Desk fan on a 4.6s cycle: idle, a warning spin-up, then a gust that blows the flame back and burns
/// it while it stands downwind in the open. The gust reaches farther spots a little later. A curtain
/// flaps with it, and two particle systems (a soft mass and thin streaks) show the air.
/// </summary>
public class Fan : Interactable
{
    public float burn = 0.25f;        // how fast the gust burns the flame
    public float range = 22;
    public Transform blades;          // spins while it's going
    public Transform curtain;         // tugged while it's going
    public GameObject curtainRest, curtainWind;   // two pieces so a flap doesn't stretch the fringe

    /// <summary>
    /// Seconds in the cycle: idle until 1.9, warning until 2.9, gust until 4.5, then 0.1 idle
    /// before wrapping at 4.6.
    /// </summary>
    const float Period = 4.6f, WarnAt = 1.9f, GustAt = 2.9f, GustEnd = 4.5f;
    /// <summary>
    /// offset shifts the cycle so fans can run out of step.
    /// </summary>
    public float Phase => (Time.time + offset) % Period;
    public bool Gusting => Phase > GustAt && Phase < GustEnd;
    /// <summary>
    /// At phase 1.0 this is (2.9 − 1.0 + 4.6) % 4.6 = 1.9 s; zero during a gust.
    /// </summary>
    public float TimeToGust => Gusting ? 0 : (GustAt - Phase + Period) % Period;

    ParticleSystem[] wind;
    float[] gustRate;
    Vector3 curtainScale, curtainPos;
    bool wasWarn, wasGust;
    public float offset;
    /// <summary>
    /// With range 22 the flow is 22 / 1.2 ≈ 18.3; it never drops below 14.
    /// </summary>
    public float Speed => Mathf.Max(14, range / 1.2f);   // the flow: fast enough you can't really walk back upwind
    /// <summary>
    /// 11 units left of a range-22 fan, the gust arrives 11 / 18.3 ≈ 0.6 s late; spots right of the
    /// fan get no lag.
    /// </summary>
    public float Lag(float x) => Mathf.Clamp(transform.position.x - x, 0, range) / Speed;   // how late the gust reaches x

    void Awake()
    {
        Build();
        if (curtain) { curtainScale = curtain.localScale; curtainPos = curtain.localPosition; }
    }

    /// <summary>Builds the wind particles once; safe to call again.</summary>
    public void Build()
    {
        if (wind != null) return;
        var mat = Resources.Load<Material>("SparkAdd");
        if (!mat) Debug.LogWarning("Fan: нет Resources/SparkAdd.mat, ветер не будет виден");
        // Rates line up by index with the wind array: the mass first, then the streaks.
        gustRate = new[] { 22f, 90f };
        wind = new[] {
            Make("WindMass", mat, 1.3f, 2.6f, new Color(0.55f, 0.72f, 1f, 0.09f), new Color(0.8f, 0.9f, 1f, 0.16f), 5f, gustRate[0]),
            Make("WindStreaks", mat, 0.07f, 0.14f, new Color(0.8f, 0.9f, 1f, 0.45f), new Color(1f, 1f, 1f, 0.8f), 14f, gustRate[1]),
        };
    }

    ParticleSystem Make(string name, Material mat, float sizeMin, float sizeMax, Color c1, Color c2, float lengthScale, float rate)
    {
        var go = new GameObject(name);
        go.transform.SetParent(transform, false);
        // The emitter sits at z 0 whatever the fan's depth.
        go.transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        // The box emits along local +z; turning −90° about y aims it at −x, away from the fan.
        go.transform.rotation = Quaternion.Euler(0, -90, 0);
        var ps = go.AddComponent<ParticleSystem>();
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = ps.main;
        // World space keeps particles in flight from moving with the fan.
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.loop = true; main.playOnAwake = true;
        main.startLifetime = 2f; main.startSpeed = 14;
        main.maxParticles = 400;
        main.startSize = new ParticleSystem.MinMaxCurve(sizeMin, sizeMax);
        main.startColor = new ParticleSystem.MinMaxGradient(c1, c2);
        var em = ps.emission;
        em.rateOverTime = 0f;                                   // Tick drives the rate
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Box;
        shape.scale = new Vector3(3f, 7f, 0.1f);
        var noise = ps.noise;
        noise.enabled = true; noise.strength = 1.4f; noise.frequency = 0.3f;
        noise.scrollSpeed = 0.5f; noise.damping = true; noise.separateAxes = false;
        var col = ps.collision;
        col.enabled = true;
        col.type = ParticleSystemCollisionType.World;
        col.mode = ParticleSystemCollisionMode.Collision3D;
        col.dampen = 1f; col.bounce = 0f;
        // A lifetime loss of 1 kills a particle at its first hit, so the wind stops at walls.
        col.lifetimeLoss = 1f; col.radiusScale = 0.5f;
        col.quality = ParticleSystemCollisionQuality.High;
        col.maxCollisionShapes = 256;
        var col2 = ps.colorOverLifetime;                        // the streaks fade in and out rather than
        col2.enabled = true;                                    // popping at the lifetime ends
        var fadeColor = new Gradient();
        fadeColor.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) },
            new[] { new GradientAlphaKey(0, 0), new GradientAlphaKey(1, 0.2f), new GradientAlphaKey(1, 0.65f), new GradientAlphaKey(0, 1) });
        col2.color = fadeColor;
        var pr = go.GetComponent<ParticleSystemRenderer>();
        pr.sharedMaterial = mat;
        pr.renderMode = ParticleSystemRenderMode.Stretch;
        pr.velocityScale = 0.05f;                               // a short smear along its flight
        pr.lengthScale = lengthScale;
        pr.cameraVelocityScale = 0f;
        ps.Play();
        return ps;
    }

    /// <summary>Steps the wind at the full gust rate for the given time, then pauses it.</summary>
    public void SimulateGust(float seconds)
    {
        Build();
        for (int i = 0; i < wind.Length; i++)
        {
            var em = wind[i].emission;
            em.rateOverTime = gustRate[i];
            // Restart clears and replays from zero, so the result is exactly that many seconds of
            // gust.
            wind[i].Simulate(seconds, withChildren: true, restart: true);
            wind[i].Pause();
        }
    }

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        float ph = Phase;
        bool t = Gusting, warn = ph > WarnAt && ph <= GustAt;
        float ax = transform.position.x;
        Vector3 pp = p.transform.position;
        // Phase as felt at the flame's x, delayed by Lag; adding Period keeps the remainder
        // non-negative.
        float pt = (Time.time + offset - Lag(pp.x) + Period) % Period;
        bool pg = pt > GustAt && pt < GustEnd, pw = pt > WarnAt && pt <= GustAt;
        // Blade speed in degrees per second: 60 idle, 500 warning, 1200 gust.
        if (blades) blades.Rotate(0, 0, (t ? 1200 : warn ? 500 : 60) * dt);
        if (curtainRest)
        {
            bool flap = t || warn;
            curtainRest.SetActive(!flap); curtainWind.SetActive(flap);
        }
        if (curtain)
        {
            // Stretch weight: 0 when idle, rising from 0 to 1 through the warning, 1 during the
            // gust.
            float a = t ? 1 : warn ? Mathf.InverseLerp(WarnAt, GustAt, ph) : 0;
            a *= 1 + 0.12f * Mathf.Sin(Time.time * 11);   // flapping isn't a clean sweep
            // Widening by 0.9 while shifting 0.45 left keeps the right edge in place for a
            // unit-wide curtain.
            curtain.localScale = new Vector3(curtainScale.x + 0.9f * a, curtainScale.y, curtainScale.z);
            curtain.localPosition = curtainPos + Vector3.left * 0.45f * a;
        }

        // the wind particles follow the same warning/gust/stop state as the blades and the curtain
        for (int i = 0; i < wind.Length; i++)
        {
            var em = wind[i].emission;
            em.rateOverTime = gustRate[i] * (t ? 1 : warn ? 0.16f : 0);
            var main = wind[i].main;
            // Idle and warning air drifts at 6; the gust moves at the flow speed.
            main.startSpeed = t ? Speed : 6;
            main.startLifetime = t ? range / Speed + 0.3f : 2;   // covers the whole zone at the gust flow
        }

        // Fans without a curtain play their wind sounds at 0.7 volume.
        float vol = curtain || curtainRest ? 1 : 0.7f;
        // Sounds only play within 8 vertically, yet the edges below are always tracked, so coming
        // back mid-gust doesn't replay them.
        if (Mathf.Abs(p.transform.position.y - transform.position.y) <= 8f)
        {
            if (pw && !wasWarn) GameAudio.Play(Snd.WindWarning, transform.position, vol);
            if (pg && !wasGust)
            {
                GameAudio.Play(Snd.WindGust, transform.position, vol);
                if (curtain) GameAudio.Play(Snd.CurtainFlap, transform.position);
            }
        }
        wasWarn = pw; wasGust = pg;

        // Sound and push both use the flame's delayed phase, so the push lands with the gust
        // sound.
        if (!pg) return;
        // Only left of the fan, within range, and within 8 vertically.
        if (pp.x > ax || pp.x < ax - range || Mathf.Abs(pp.y - transform.position.y) > 8) return;
        // The ray starts H to the right of the flame's centre, at its edge facing the fan.
        Vector3 src = pp + Vector3.right * p.H;
        float gap = ax - src.x;
        // Any non-trigger collider between flame and fan shelters it; the push is −250 / 40 =
        // −6.25.
        if (gap > 0 && !Physics.Raycast(src, Vector3.right, gap, ~0, QueryTriggerInteraction.Ignore))
        { p.windX = -250f / 40f; if (burn > 0) f.Burn(burn, dt); }
    }
}
