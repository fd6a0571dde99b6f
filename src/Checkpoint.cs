using UnityEngine;

/// <summary>Invisible checkpoint: sets the respawn point once the flame enters its box.</summary>
public class Checkpoint : Interactable
{
    public Vector3 point;
    bool done;

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        // The box is the object's position and scale, rotation ignored; it fires once only.
        if (done || !new Bounds(transform.position, transform.localScale).Contains(p.transform.position)) return;
        done = true;
        GameManager.I.SetCheckpoint(point);
    }
}
