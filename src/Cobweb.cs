/*
 * Burns away once the flame enters its box, grown by the flame's size, taking cost from the flame
 * and destroying itself.
 */
using UnityEngine;

public class Cobweb : Interactable
{
    public float cost = 0.05f;
    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        Bounds b = new Bounds(transform.position, transform.localScale);
        b.Expand(2 * (p.H + 0.12f));
        if (!b.Contains(p.transform.position)) return;
        f.Add(-cost);
        GameAudio.Play(Snd.Cobweb, transform.position);
        Fx.Spark(transform.position, 10, 3);
        Destroy(gameObject);
    }
}
