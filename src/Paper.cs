/*
 * A fuel pickup: coming within 0.75 units adds amount, hides the paper and records it in a static
 * taken list. Restore re-enables everything taken since the last Commit, and Commit empties the
 * list so those pickups stay gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class Paper : Interactable
{
    public float amount = 0.3f;
    public bool legendary;

    private static readonly List<Paper> taken = new();

    // Подобранная бумага фиксируется: Restore её уже не вернёт.
    public static void Commit() => taken.Clear();

    public static void Restore()
    {
        foreach (var p in taken) if (p) p.gameObject.SetActive(true);
        taken.Clear();
    }

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        if (Vector3.Distance(p.transform.position, transform.position) > 0.75f) return;
        f.Add(amount);
        GameAudio.Play(Snd.Pickup, transform.position);
        Fx.Spark(transform.position, legendary ? 48 : 14, legendary ? 7 : 4);
        taken.Add(this);
        gameObject.SetActive(false);
    }
}
