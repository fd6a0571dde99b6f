/*
 * Kills the flame when the player is inside this object's position-and-scale box; water picks the
 * splash sound.
 */
using UnityEngine;

public class Pit : Interactable
{
    public bool water;

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        var b = new Bounds(transform.position, transform.localScale);
        if (b.Contains(p.transform.position))
            f.Kill(water ? Snd.Splash : Snd.Death);
    }
}
