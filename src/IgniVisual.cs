/*
 * Animates the player's sprite each frame in LateUpdate. A damped spring squashes it on landing,
 * vertical speed stretches it in the air, and a small sine makes it breathe on the ground. It also
 * picks the idle or run sprite, tilts through the Billboard roll, wobbles the glow sprites with
 * Perlin noise and scales the flame's spark emission and drift with velocity.
 */
using UnityEngine;

[DefaultExecutionOrder(50)]
public class IgniVisual : MonoBehaviour
{
    public FlamePlayer player;
    public SpriteRenderer body;
    public Transform[] glows;
    public Sprite idle, run;

    private Billboard board;

    private const float MaxTilt = 12f;
    private const float Spring = 90f, Damp = 11f;

    private float squash, squashV;
    private float prevVy;
    private bool wasGrounded = true, running;

    private void Awake() => board = GetComponent<Billboard>();

    private void LateUpdate()
    {
        if (!player || player.flame.Dead) return;
        float dt = Time.deltaTime, t = Time.time;
        Vector2 v = player.Velocity;

        if (player.Grounded && !wasGrounded)
            squashV += Mathf.Clamp01(-prevVy / 14f) * 6f;   // удар о землю — пружина гасит сама
        wasGrounded = player.Grounded;
        prevVy = v.y;

        // A semi-implicit Euler step of a spring with stiffness 90 and damping 11, clamped to
        // ±0.35 so a hard landing cannot flip the sprite inside out.
        squashV += (-Spring * squash - Damp * squashV) * dt;
        squash += squashV * dt;
        squash = Mathf.Clamp(squash, -0.35f, 0.35f);

        // В полёте тело вытягивается по вертикали.
        float flight = player.Grounded ? 0f : Mathf.Clamp01(Mathf.Abs(v.y) / MaxTilt) * 0.22f;
        // Лёгкое дыхание — вверх-вниз, совсем немного: огонёк дышит, а не пульсирует.
        float breath = player.Grounded ? 0.03f * Mathf.Sin(t * 3.1f) : 0f;

        float sy = 1f + flight + breath - squash;
        float sx = 1f - flight * 0.6f - breath * 0.5f + squash * 0.8f;
        var s = transform.localScale;
        transform.localScale = new Vector3(s.x * sx, s.y * sy, s.z);
        transform.localPosition = new Vector3(0, -player.H, 0);

        // Hysteresis: running starts above 1.5 and stops below 0.8 horizontal speed, so the sprite
        // does not flicker at a single threshold.
        running = Mathf.Abs(v.x) > (running ? 0.8f : 1.5f);
        if (body && run && idle)
        {
            body.sprite = running ? run : idle;
            body.flipX = player.face < 0;
        }
        if (board) board.roll += -Mathf.Clamp(v.x / 5.9f, -1f, 1f) * MaxTilt;

        // Три язычка разной длины и разной фазы — не одна колонна.
        Color tint = body ? body.color : Color.white;
        for (int i = 0; i < glows.Length; i++)
        {
            // Each glow index gets its own noise offsets and a larger base size, and its
            // brightness drops by 0.15 per index, so the third glow is at 0.25.
            float ph = i * 7.1f;
            float wob  = Mathf.PerlinNoise(t * (3.3f + i * 1.7f), ph);
            float flic = Mathf.PerlinNoise(i * 3.9f, t * (4.1f + i));
            glows[i].localScale = new Vector3(0.7f + 0.12f * wob + i * 0.1f, 0.8f + 0.22f * flic + i * 0.12f, 1f);
            glows[i].localPosition = new Vector3((wob - 0.5f) * 0.04f, 0.3f + 0.07f * flic, 0.01f * (i + 1));
            var sr = glows[i].GetComponent<SpriteRenderer>();
            if (sr) sr.color = new Color(tint.r, tint.g * 0.8f, tint.b * 0.6f, 1f) * (0.55f - i * 0.15f);
        }

        // Искры огня легко сносит — ветер и скорость. Это скорость ОГОНЬКА, не бега.
        var ps = player.flame.sparks;
        if (ps)
        {
            float gust = 1f + v.magnitude / 3f;
            var em = ps.emission;
            em.rateOverTime = em.rateOverTime.constant * gust;
            var fo = ps.forceOverLifetime;
            fo.x = fo.x.constant - v.x * 0.8f;
        }
    }
}
