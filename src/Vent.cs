using UnityEngine;

/// <summary>Тёплый воздух из трубы: пока огонёк в потоке, Пробел несёт его вверх.</summary>
public class Vent : Interactable
{
    /// <summary>The box is the object's position and scale, rotation ignored.</summary>
    public bool Overlaps(Bounds b) => new Bounds(transform.position, transform.localScale).Intersects(b);

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        if (Overlaps(new Bounds(p.transform.position, Vector3.one * 2 * p.H))) p.inUpdraft = true;
    }
}
