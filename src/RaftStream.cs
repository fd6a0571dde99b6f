/*
 * Keeps the channel between xa and xb filled with rafts. Start places rafts one gap (speed ×
 * interval) apart, so the flow looks already running, then Tick spawns a new raft at the head each
 * interval. Kinds are used in turn, and materials and meshes are cached per kind in static arrays
 * that every stream shares. A prewarmed looping foam particle system marks the water.
 */
using UnityEngine;

// Поток плотов. Каждый плот — отдельный объект (Raft): всплывает, плывёт до края русла и тонет.
// Длины разные — нельзя выстроить непрерывный мост.
public class RaftStream : Interactable
{
    private static readonly (string name, float len, float h, Color col)[] Kinds =
    {
        ("RaftPlank", 2f, 0.3f, new Color(0.36f, 0.30f, 0.24f)),
        ("RaftCrate", 1.4f, 0.5f, new Color(0.45f, 0.34f, 0.20f)),
        ("RaftFoam", 1.2f, 0.35f, new Color(0.72f, 0.76f, 0.78f)),
        ("RaftPlank", 1.7f, 0.3f, new Color(0.30f, 0.26f, 0.22f))
    };

    public float xa, xb, top, dir = 1f;
    public float speed = 1.5f;
    public float interval = 2.8f;
    public float phase;
    public Material raftMat;

    private float timer;
    private int n;
    private static Material[] mats;
    private static Mesh[] meshes;

    private void Start()
    {
        // Example: speed 1.5 and interval 2.8 give a gap of 4.2; with phase 0 and span 10, rafts
        // go at 0 and 4.2, stopping once dist reaches span − 2.5 = 7.5.
        float gap = speed * interval, span = xb - xa, dist = phase * gap;
        while (dist < span - 2.5f) { Spawn(dist); dist += gap; }
        // The timer starts at phase × interval, so the next raft spawns just as the first placed
        // raft is one full gap from the head, keeping the spacing even.
        timer = phase * gap / speed;
        BuildFoam();
    }

    // Пена на воде вдоль русла, по которому плывут плоты.
    private void BuildFoam()
    {
        var mat = Resources.Load<Material>("SparkAdd");
        var go = new GameObject("Foam");
        go.transform.SetParent(transform, false);
        go.transform.position = new Vector3(dir > 0 ? xa : xb, top - 0.03f, 0);
        go.transform.rotation = Quaternion.Euler(0, dir > 0 ? 90 : -90, 0);
        var ps = go.AddComponent<ParticleSystem>();
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        float life = (xb - xa) / speed;
        var m = ps.main;
        m.simulationSpace = ParticleSystemSimulationSpace.World;
        m.loop = true; m.playOnAwake = true;
        m.startLifetime = new ParticleSystem.MinMaxCurve(life); // частица живёт ровно один проход русла
        m.startSpeed = speed;
        m.maxParticles = 300;
        m.startSize = new ParticleSystem.MinMaxCurve(0.1f, 0.28f);
        m.startColor = new ParticleSystem.MinMaxGradient(new Color(0.55f, 0.70f, 0.70f, 0.5f),
                                                          new Color(0.85f, 0.90f, 0.90f, 0.8f));
        var em = ps.emission; em.rateOverTime = 5f;
        var sh = ps.shape;
        sh.shapeType = ParticleSystemShapeType.Box;
        sh.scale = new Vector3(1.8f, 0.02f, 0.02f); // край — по воде, не высоко над ней
        var col = ps.colorOverLifetime; col.enabled = true;
        var g = new Gradient();
        g.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) },
                  new[] { new GradientAlphaKey(0, 0), new GradientAlphaKey(1, 0.1f), new GradientAlphaKey(1, 0.85f), new GradientAlphaKey(0, 1) });
        col.color = g;
        go.GetComponent<ParticleSystemRenderer>().sharedMaterial = mat;
        // Simulating one full lifetime before Play prewarms the foam, so it already spans the
        // channel at start.
        ps.Simulate(life, true);
        ps.Play();
    }

    private void Spawn(float dist)
    {
        // n counts every raft this stream has spawned, so kinds repeat in order, and ki is the
        // index of the kind just taken.
        var (name, len, h, col) = Kinds[n++ % Kinds.Length];
        if (mats == null) mats = new Material[Kinds.Length];
        int ki = (n - 1) % Kinds.Length;
        // Читаемость, не только цвет: модуляция по albedo, а не замена — иначе детализированная
        // текстура всегда была бы одного оттенка.
        if (!mats[ki] && raftMat)
            mats[ki] = new Material(raftMat)
            {
                color = raftMat.mainTexture ? Color.Lerp(Color.white, col, 0.5f) : col
            };
        var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = name;
        go.transform.SetParent(transform.parent, false);
        go.transform.localScale = new Vector3(len, h, 3);
        // head and endX keep the whole raft in the channel: with dir > 0, its centre starts len/2
        // right of xa and stops len/2 left of xb.
        float head = dir > 0 ? xa + len / 2 : xb - len / 2;
        float endX = dir > 0 ? xb - len / 2 : xa + len / 2;
        go.transform.position = new Vector3(head + dir * dist, top - h / 2, 0);
        if (mats[ki]) go.GetComponent<Renderer>().sharedMaterial = mats[ki];
        // Доски читаются ДОСКАМИ — стыки и волокна по грани, а не растянутые вширь.
        if (raftMat && raftMat.mainTexture)
        {
            if (meshes == null) meshes = new Mesh[Kinds.Length];
            // The UV box mesh is built only for the first raft of each kind; later rafts of that
            // kind share it, since the kind fixes the size.
            go.GetComponent<MeshFilter>().sharedMesh = meshes[ki] ??= BoxUV.Make(go.transform.localScale, Vector3.zero);
        }
        var r = go.AddComponent<Raft>();
        // Placed rafts away from the head start fully risen, while rafts spawned at the head rise
        // from below.
        r.Init(dir, speed, endX, dist > 0 ? Raft.RiseTime : 0f);
    }

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        timer += dt;
        if (timer < interval) return;
        timer -= interval;
        Spawn(0f);
    }
}
