/*
 * Runs the finale on a timer that starts when the flame is given. t counts seconds from zero.
 * Before IgniteAt the screen fades out and the fade goes to GameAudio.Silence. After that the pile
 * ignites while the glow grows and the screen fades back in until RiseEnd. From RiseEnd to HopEnd
 * the player is carried in an arc to the right, then control returns through
 * GameManager.FinishFinale.
 */
using UnityEngine;

/// <summary>
/// The finale: given the flame, the screen fades out, the pile ignites, and the flame rises from it
/// and hops off to the right. Started via GiveFlame.
/// </summary>
[RequireComponent(typeof(GiveFlame))]
public class Bonfire : MonoBehaviour
{
    public bool Lit { get; private set; }

    public GameObject bigFlame, snow;
    public Light glow;
    public Renderer[] runes;

    void Awake()
    {
        GetComponent<GiveFlame>().Given += delegate { t = 0; GameManager.I.StartFinale(); };
    }

    public const float FadeEnd = 1.6f, IgniteAt = 2.6f, RiseEnd = 4.2f, HopEnd = 5.2f;
    /// <summary>
    /// -1 means idle, so Update does nothing until the GiveFlame handler sets t to 0.
    /// </summary>
    float t = -1;
    bool hopping;

    void Update()
    {
        if (t < 0) return;
        var g = GameManager.I;
        var p = g.player;
        t += Time.deltaTime;

        if (t < IgniteAt)
        {
            // SmoothStep clamps its input, so the fade reaches 0.97 at FadeEnd (1.6s) and holds
            // there until IgniteAt (2.6s).
            g.fade = Mathf.SmoothStep(0, 0.97f, t / FadeEnd);
            GameAudio.Silence(g.fade / 0.97f);
        }
        else
        {
            if (!Lit) Ignite();
            float w = Mathf.SmoothStep(0, 1, (t - IgniteAt) / (RiseEnd - IgniteAt));
            glow.range = 32 * w;
            glow.intensity = 26 * w;
            g.fade = 0.97f * (1 - w);
        }

        if (t < RiseEnd) return;

        // The hopping flag makes the revive and its sounds happen only once.
        if (!hopping)
        {
            hopping = true;
            p.flame.Revive(0.25f);
            GameAudio.FireBack();
            GameAudio.Play(Snd.Respawn, Vector3.zero);
        }
        float u = Mathf.Clamp01((t - RiseEnd) / (HopEnd - RiseEnd));
        Vector3 from = transform.position + Vector3.up * 1.2f;
        Vector3 to = transform.position + new Vector3(3.2f, p.H, 0);
        // At u = 0.5 the player is halfway along the line and lifted by the full 2.5 units of the
        // sine arc.
        p.Respawn(Vector3.Lerp(from, to, u) + Vector3.up * Mathf.Sin(Mathf.PI * u) * 2.5f);
        // Setting t back to -1 stops the sequence, and clearing the fade keeps the screen from
        // staying dark.
        if (u >= 1) { t = -1; g.fade = 0; g.FinishFinale(); }
    }

    void Ignite()
    {
        Lit = true;
        GameAudio.Play(Snd.BonfireIgnite, Vector3.zero);
        if (snow) snow.SetActive(false);
        bigFlame.SetActive(true);
        glow.enabled = true;
        foreach (var r in runes) r.material.color = new Color(1, 0.62f, 0.2f);
        Fx.Spark(transform.position + Vector3.up, 80, 7);
    }
}
