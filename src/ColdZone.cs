using UnityEngine;

/// <summary>Refrigerator area: burns headroom faster while he's in it.</summary>
public class ColdZone : Interactable
{
    public float mult = 1.5f;

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        // Applied on every tick inside an axis-aligned box from position and scale.
        if (new Bounds(transform.position, transform.localScale).Contains(p.transform.position)) f.Cold(mult);
    }
}
