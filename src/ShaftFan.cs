/*
 * A rotating two-blade fan that kills the player on contact. Tick turns angle at omega until a
 * burn of the rope whose id matches beltId sets Stopped. After that, the angle eases to the
 * nearest position where the blades' x-extent shrinks to zero. Hits checks the player's box
 * against each blade's x-projection, and LateUpdate places the blade transforms from the same
 * angle.
 */
using UnityEngine;

// Вентилятор в шахте. Когда сгорает ремень-нить, мотор встаёт, и шахту можно пройти.
public class ShaftFan : Interactable
{
    public float radius = 6f;
    public float omega = 2.2f;     // рад/с
    public float thickness = 0.5f;
    public Transform[] blades;
    public string beltId = "fanbelt";

    public bool Stopped { get; private set; }

    protected override void OnEnable()
    {
        base.OnEnable();
        Rope.Burned += OnBurned;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Rope.Burned -= OnBurned;
    }

    public float angle;
    private AudioSource loop;

    private void Start() => loop = GameAudio.LoopAt(gameObject, Snd.FanLoop,
        new Vector3(radius * 2f, thickness, 1f));

    private void OnBurned(string id)
    {
        if (id != beltId || Stopped) return;
        Stopped = true;
        GameAudio.StopLoop(loop);
        GameAudio.Play(Snd.FanStop, transform.position);
    }

    public bool Hits(Vector3 pos, float r)
    {
        Vector3 c = transform.position;
        if (Mathf.Abs(pos.y - c.y) > thickness / 2f + r) return false;
        // Две лопасти напротив друг друга; проверяем проекцию каждой на ось X.
        for (int k = 0; k < 2; k++)
        {
            float rot = angle + k * Mathf.PI;
            float lx = Mathf.Cos(rot) * radius;
            // Example: at angle 0, one blade spans c.x to c.x + 6 and the other c.x − 6 to c.x, so
            // the whole 12-unit width kills; at π/2 both spans shrink to c.x ± r.
            if (pos.x > c.x + Mathf.Min(0, lx) - r && pos.x < c.x + Mathf.Max(0, lx) + r) return true;
        }
        return false;
    }

    public override void Tick(FlamePlayer p, Flame f, float dt)
    {
        if (!Stopped) angle += omega * dt;
        else angle = Mathf.MoveTowards(angle, Mathf.Round((angle - Mathf.PI / 2) / Mathf.PI) * Mathf.PI + Mathf.PI / 2, 3f * dt);
        if (Hits(p.transform.position, p.H)) f.Kill(Snd.Death);
    }

    private void LateUpdate()
    {
        for (int i = 0; blades != null && i < blades.Length; i++)
        {
            float rot = angle + i * Mathf.PI;
            blades[i].position = transform.position + new Vector3(Mathf.Cos(rot), 0, Mathf.Sin(rot)) * radius / 2f;
            blades[i].rotation = Quaternion.Euler(0, -rot * Mathf.Rad2Deg, 0);
            blades[i].localScale = new Vector3(radius, thickness, 0.6f);
        }
    }
}
