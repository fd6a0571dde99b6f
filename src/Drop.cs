/*
 * Falls under gravity capped at maxSpeed. Near the player it takes cost from the flame and
 * disappears; otherwise it disappears on any non-trigger collider or below y = -5.
 */
using UnityEngine;

public class Drop : MonoBehaviour
{
    public float cost = 0.18f;
    public float gravity = 25, maxSpeed = 99;
    float vy;

    void Update()
    {
        float dt = Time.deltaTime;
        vy = Mathf.Min(vy + gravity * dt, maxSpeed);
        transform.position += Vector3.down * vy * dt;

        var g = GameManager.I;
        var p = g ? g.player : null;
        if (p && !p.flame.Dead &&
            Mathf.Abs(transform.position.x - p.transform.position.x) < p.H + 0.1f &&
            Mathf.Abs(transform.position.y - p.transform.position.y) < p.H + 0.15f)
        {
            p.flame.Add(-cost);
            // A cost under 0.1 counts as a small drip, with one steam puff and a different sound.
            Fx.Steam(transform.position, cost < 0.1f ? 1 : 6);
            GameAudio.Play(cost < 0.1f ? Snd.IceDrip : Snd.DripLandWater, transform.position);
            Destroy(gameObject); return;
        }
        if (transform.position.y < -5 || Physics.CheckSphere(transform.position, 0.1f, ~0, QueryTriggerInteraction.Ignore))
        {
            // Only larger drops splash, and never when they just fall out below -5.
            if (cost >= 0.1f && transform.position.y >= -5) GameAudio.Play(Snd.DropWater, transform.position);
            Destroy(gameObject);
        }
    }
}
