/*
 * Keeps each enabled instance in the static All list, which Rope and Ice iterate; subclasses
 * implement Tick for the player, the flame and a time step, and Cheb gives the larger of the x and
 * y gaps.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Interactable : MonoBehaviour
{
    public static readonly List<Interactable> All = new();
    public abstract void Tick(FlamePlayer p, Flame f, float dt);
    protected virtual void OnEnable() => All.Add(this);
    protected virtual void OnDisable() => All.Remove(this);

    protected static float Cheb(FlamePlayer p, Vector3 c) =>
        Mathf.Max(Mathf.Abs(p.transform.position.x - c.x), Mathf.Abs(p.transform.position.y - c.y));
}
