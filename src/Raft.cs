/*
 * A single floating platform. It rises over RiseTime from RiseDepth below its base height, moves
 * along x at speed in dir until it reaches endX, then sinks SinkDepth over SinkTime and destroys
 * itself. While it is risen and not sinking, a grounded player standing on its top is moved by the
 * same x step.
 */
using UnityEngine;

public class Raft : Interactable
{
    public const float RiseTime = 0.4f;
    public const float SinkTime = 0.5f;
    public const float SinkDepth = 0.5f;
    public const float RiseDepth = 0.6f;

    public float dir = 1f;
    public float speed = 1.5f;
    public float endX;

    private float age;
    private float sinkT;
    private float baseY;
    private bool wasRiding;

    public bool Sinking { get; private set; }
    public bool Risen => age >= RiseTime;

    /// <summary>
    /// AddComponent runs Awake before Init calls Place, so depth offsets are measured from the
    /// spawn height.
    /// </summary>
    private void Awake() => baseY = transform.position.y;

    public void Init(float dir, float speed, float endX, float age)
    {
        this.dir = dir; this.speed = speed; this.endX = endX; this.age = age;
        Place(transform.position.x);
    }

    public float Top => transform.position.y + transform.localScale.y / 2f;

    private void Place(float x)
    {
        // Example: at age 0.2 the raft is 0.6 × (1 − 0.5) = 0.3 below baseY; after 0.25 s of
        // sinking it is 0.25 below.
        float d = Sinking ? SinkDepth * Mathf.Clamp01(sinkT / SinkTime)
                          : RiseDepth * (1f - Mathf.Clamp01(age / RiseTime));
        transform.position = new Vector3(x, baseY - d, transform.position.z);
    }

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        age += dt;
        float oldX = transform.position.x, x = oldX;
        Vector3 pp = p.transform.position;
        bool riding = Risen && !Sinking && p.Grounded
                      && Mathf.Abs(pp.x - oldX) < transform.localScale.x / 2f + p.H
                      && Mathf.Abs(pp.y - p.H - Top) < 0.15f;
        if (riding && !wasRiding) GameAudio.Play(Snd.Raft, transform.position);
        wasRiding = riding;
        if (!Sinking)
        {
            x = oldX + dir * speed * dt;
            // Доплыл до края — начинает тонуть.
            if ((x - endX) * dir >= 0f) { x = endX; Sinking = true; }
        }
        else sinkT += dt;
        if (sinkT >= SinkTime) { Destroy(gameObject); return; }
        Place(x);
        // Везём стоящего на плоту игрока вместе с плотом.
        if (riding) p.transform.position += Vector3.right * (x - oldX);
        // Игрок двигается трансформом — сразу синхронизируем физику.
        Physics.SyncTransforms();
    }
}
