/*
 * An ice block the player melts by staying close. Tick adds up contact time and calls Melt past a
 * threshold set by flame size and dashing. Without refreeze, Melt destroys the block. With it,
 * Melt hides the block and Update counts the broken time, waits RefreezeWait seconds, then regrows
 * the block over FreezeTime before Restore re-enables it.
 */
using UnityEngine;

public class Ice : Interactable
{
    public const float RefreezeWait = 3f;
    public const float FreezeTime = 1f;
    public const float BigMelt = 0.6f, NormalMelt = 1.2f, SmallMelt = 2.5f;

    public bool heatOnly;
    public bool thin;
    public bool refreeze;

    private float melt;
    /// <summary>
    /// Seconds since melting; -1 means intact, which is what Broken tests.
    /// </summary>
    private float broken = -1f;
    private bool freezing;
    private Collider col;
    private Renderer rend;
    private Vector3 size;

    public bool Broken => broken >= 0f;

    private void Awake()
    {
        col = GetComponent<Collider>();
        rend = GetComponent<Renderer>();
        // Original scale, so Restore and the regrowth lerp can return to it.
        size = transform.localScale;
    }

    public void Melt()
    {
        Fx.Steam(transform.position, 5);
        GameAudio.Play(Snd.IceMelt, transform.position);
        if (!refreeze) { Destroy(gameObject); return; }
        broken = 0;
        melt = 0;
        freezing = false;
        col.enabled = false;
        rend.enabled = false;
    }

    public void Restore()
    {
        broken = -1;
        melt = 0;
        freezing = false;
        col.enabled = true;
        rend.enabled = true;
        transform.localScale = size;
    }

    private void Update()
    {
        if (!Broken) return;
        broken += Time.deltaTime;
        if (broken < RefreezeWait) return;

        var p = GameManager.I != null ? GameManager.I.player : null;
        float clearH = p ? p.H + 0.5f : 0f;
        bool overlaps = p && Mathf.Abs(p.transform.position.x - transform.position.x) < clearH
                          && Mathf.Abs(p.transform.position.y - transform.position.y) < clearH;
        // Куб не замерзает поверх игрока — ждём, пока отойдёт.
        if (overlaps) { broken = RefreezeWait; return; }

        if (!freezing) { freezing = true; GameAudio.Play(Snd.IceRefreeze, transform.position); }

        // Example: 3.5 s after melting, u = 0.5 and the block is drawn at 0.575 of full size.
        float u = Mathf.Clamp01((broken - RefreezeWait) / FreezeTime);
        rend.enabled = true;
        transform.localScale = size * Mathf.Lerp(0.15f, 1f, u);
        if (Random.value < 0.15f) Fx.Steam(transform.position, 1);
        if (u >= 1f) Restore();
    }

    public static void RestoreAll()
    {
        foreach (var it in All)
            if (it is Ice ice && ice.refreeze) ice.Restore();
    }

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        // The distance is the larger of the x and y gaps, so the touch zone is a square, smaller
        // for thin ice.
        bool touching = Cheb(p, transform.position) <= p.H + (thin ? 0.55f : 0.8f);

        if (Broken || heatOnly) return;
        // Ice that refreezes forgets partial melting when the player leaves; other ice keeps it.
        if (!touching) { if (refreeze) melt = 0; return; }

        melt += dt;
        if (Random.value < 0.3f) Fx.Steam(transform.position, 1);

        // Тонкий лёд ломается сразу — кроме малого огонька без рывка.
        float need = thin && (!f.IsSmall || p.Dashing) ? 0f :
            p.Dashing || f.IsBig ? BigMelt : f.IsSmall ? SmallMelt : NormalMelt;
        if (melt > need)
        {
            f.Add(-0.03f);
            Melt();
        }
    }
}
