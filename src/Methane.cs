/*
 * Rises at rise units per second from the height it first had and is destroyed after maxRise. A
 * touch within 0.75 units adds 0.2 fuel, kicks the player, sparks and destroys the bubble.
 */
using UnityEngine;

// Пузырь всплывает и лопается. Касание подпитывает пламя и подбрасывает огонёк;
// большой огонёк ещё и отталкивает вбок.
public class Methane : Interactable
{
    public float rise = 1.2f;
    public float maxRise = 7f;
    private float startY = float.NaN;

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        if (float.IsNaN(startY)) startY = transform.position.y;
        transform.position += Vector3.up * (rise * dt);
        if (transform.position.y - startY > maxRise)
        {
            Destroy(gameObject);
            return;
        }
        if (Vector3.Distance(p.transform.position, transform.position) > 0.75f) return;

        // Size is read before fuel is added, so the sideways push depends on the flame before this
        // bubble fed it.
        bool big = f.IsBig;
        f.Add(0.2f);
        if (big) p.Kick(17f, (p.transform.position.x >= transform.position.x ? 1 : -1) * 7.5f);
        else p.Kick(13f, float.NaN);
        Fx.Spark(transform.position, 20, 5f);
        GameAudio.Play(Snd.Methane, transform.position);
        Destroy(gameObject);
    }
}
