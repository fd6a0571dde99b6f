using UnityEngine;

/// <summary>
/// Ignited via GiveFlame: the ice melts, the drips stop, the pipes go hot-orange and the glow comes on.
/// </summary>
[RequireComponent(typeof(GiveFlame))]
public class Boiler : MonoBehaviour
{
    public bool Lit { get; private set; }

    public Ice[] ice;
    public DripSpawner[] drips;
    public Renderer[] pipes;
    public Light glow;

    void Awake()
    {
        // Ignite runs whenever GiveFlame raises Given.
        GetComponent<GiveFlame>().Given += Ignite;
    }

    void Ignite()
    {
        Lit = true;
        GameAudio.Play(Snd.BoilerIgnite, transform.position, 1);
        foreach (var i in ice) if (i) i.Melt();
        // Spawners stop making drops; drops already falling still land.
        foreach (var d in drips) d.enabled = false;
        // Assigning through .material gives each renderer its own copy, so only these pipes change
        // colour.
        foreach (var r in pipes) r.material.color = new Color(0.9f, 0.4f, 0.12f);
        if (glow) glow.enabled = true;
    }
}
