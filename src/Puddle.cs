/*
 * Calls Burn at 0.6 while the player overlaps a slab 0.34 high above the puddle's centre. Entering
 * plays a splash at most once per 0.5 s across all puddles, since lastPsh is static.
 */
using UnityEngine;

public class Puddle : Interactable
{
    private bool wasIn;
    private static float lastPsh;

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        Vector3 c = transform.position, pp = p.transform.position;
        bool inside = !f.Dead && Mathf.Abs(pp.x - c.x) < p.H + 0.5f &&
                      pp.y - p.H < c.y + 0.34f && pp.y + p.H > c.y;
        if (inside && !wasIn && Time.time > lastPsh + 0.5f)
        {
            lastPsh = Time.time;
            GameAudio.Play(Snd.DropHit, pp); // «плюх» при входе в лужу
        }
        wasIn = inside;
        if (inside) f.Burn(0.6f, dt);
    }
}
