/*
 * A rope catches when the player is within H + 0.75 on both axes and fuel is above 0.12. A burning
 * rope spreads through the shared All list. After 0.6 s it destroys itself and, if trigger is set,
 * raises the static Burned event with its id, which Hatch and ShaftFan listen to.
 */
using System;
using UnityEngine;

// Огонёк поджигает нить. Нить горит ~0.6 с и вскоре перебрасывает огонь на соседние
// неподожжённые нити в пределах ~1.1 м.
public class Rope : Interactable
{
    public bool trigger;
    public string id;

    public static event Action<string> Burned;

    private bool burning, spread;
    private float t;

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        if (!burning)
        {
            if (Cheb(p, transform.position) < p.H + 0.75f && f.fuel > 0.12f)
            {
                Ignite();
                GameAudio.Play(Snd.RopeBurn, transform.position);
            }
            return;
        }

        t += dt;
        if (UnityEngine.Random.value < 0.5f) Fx.Spark(transform.position, 1, 1.5f);

        // Each rope spreads once, 0.18 s after catching; ropes lit this way spread after their own
        // delay, which gives a chain.
        if (!spread && t > 0.18f)
        {
            spread = true;
            foreach (var i in All)
                if (i is Rope r && !r.burning && (r.transform.position - transform.position).sqrMagnitude < 1.2f)
                    r.Ignite();
        }

        if (t > 0.6f)
        {
            if (trigger) Burned?.Invoke(id);
            Destroy(gameObject);
        }
    }

    private void Ignite()
    {
        // Stops repeated lighting from spreading neighbours creating a second light.
        if (burning) return;
        burning = true;
        var rend = GetComponent<Renderer>();
        if (rend) rend.material.color = new Color(1f, 0.45f, 0.10f);
        var glow = new GameObject("Fire").AddComponent<Light>();
        glow.transform.SetParent(transform, false);
        glow.type = LightType.Point;
        glow.color = new Color(1f, 0.55f, 0.2f);
        // Небольшая дальность: свет освещает лишь ближайшее к нити.
        glow.range = 4f;
        glow.intensity = 6f;
    }
}
