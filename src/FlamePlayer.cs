using UnityEngine;
using UnityEngine.InputSystem;

/// The body: walks, jumps, dashes and changes form.
/// Movement is swept (BoxCast) against all solid colliders, then pushed out of
/// any leftover overlap. The keys only drive it while the game is Playing.
public class FlamePlayer : MonoBehaviour
{
    public Flame flame;

    [System.NonSerialized] public bool manual;            /// another driver calls MoveInput, not the keys
    public float windX;
    public bool inUpdraft;
    public bool giveHeld;

    const float Speed = 5.9f, Gravity = 31.25f, MaxFall = 16.25f, Skin = 0.02f;
    /// Half-extent of the body box: the flame's radius.
    public float H => flame.Radius;

    public Vector2 Velocity => vel;
    public bool Dashing => dashT > 0;
    public bool Grounded => grounded;
    /// Launch the body: set vy (and vx if given), end any dash, leave the ground.
    public void Kick(float vy, float vx = float.NaN) { vel.y = vy; if (!float.IsNaN(vx)) vel.x = vx; dashT = 0; grounded = false; }
    public void Respawn(Vector3 pos) { transform.position = new Vector3(pos.x, pos.y, 0); vel = Vector2.zero; dashT = 0; }

    Vector2 vel;
    bool grounded;
    float coyote, buf, dashT, dashCd, sparkAt;
    public int face = 1;
    readonly Collider[] hits = new Collider[16];

    void Update()
    {
        /// When another driver owns the flame (manual), the keys are ignored;
        /// that driver calls MoveInput itself.
        var k = Keyboard.current;
        if (manual || k == null || GameManager.I == null || !GameManager.I.Playing || flame.Dead) return;
        // Capped at 0.033 s so a long frame slows the game rather than sweeping the body far in
        // one step.
        float dt = Mathf.Min(Time.deltaTime, 0.033f);
        bool L = k.leftArrowKey.isPressed || k.aKey.isPressed, R = k.rightArrowKey.isPressed || k.dKey.isPressed;
        bool jumpP = k.spaceKey.isPressed, jumpDown = k.spaceKey.wasPressedThisFrame;
        bool dashP = k.leftShiftKey.wasPressedThisFrame || k.rightShiftKey.wasPressedThisFrame || k.xKey.wasPressedThisFrame || k.kKey.wasPressedThisFrame;
        int dir = (R ? 1 : 0) - (L ? 1 : 0);
        if (dir != 0) face = dir;

        giveHeld = k.eKey.isPressed;

        int formStep = (k.wKey.wasPressedThisFrame || k.upArrowKey.wasPressedThisFrame ? 1 : 0) - (k.sKey.wasPressedThisFrame || k.downArrowKey.wasPressedThisFrame ? 1 : 0);
        MoveInput(dt, dir, jumpP, jumpDown, dashP, formStep);
    }

    /// One step of the body, called from Update with the keys or by another
    /// driver with its own input. held: jump is held (lifts in an updraft and
    /// keeps a full jump); jumpP: jump pressed this step; dashP: dash pressed;
    /// formStep: -1, 0 or +1 form change.
    public void MoveInput(float dt, int dir, bool held, bool jumpP, bool dashP, int formStep)
    {
        if (dir != 0) face = dir;

        inUpdraft = false; windX = 0;
        dashCd -= dt;

        /// Every Interactable acts on the body this step; they may set
        /// inUpdraft and add to windX.
        for (int i = Interactable.All.Count - 1; i >= 0; i--)
            Interactable.All[i].Tick(this, flame, dt);

        // The 0.16 floor against a 0.15 cost means a dash alone never empties the fuel.
        if (dashP && dashCd <= 0 && flame.fuel > 0.16f)
        {
            flame.Add(-0.15f);
            GameAudio.Play(Snd.Dash);
            // The cooldown runs from the dash's start, leaving 0.32 s after it ends.
            dashT = 0.18f; dashCd = 0.5f;
            Fx.Spark(transform.position, 16, 7f);
        }

        /// The flame leans with this step's wind.
        flame.wind = windX;

        /// Change form; if the flame grew, find room for the bigger box (Grow).
        float size0 = flame.size;
        // The form changes before Step so size starts easing this same step. size0 is read before
        // both to detect growth.
        flame.StepForm(formStep);

        flame.Step(dt);
        if (flame.Dead) return;
        // Only growth needs room. Shrinking needs none.
        if (flame.size > size0) Grow(size0);

        // The jump buffer is 0.12 s and coyote time is 0.1 s, so a press just before landing or
        // just after leaving an edge still jumps. grounded comes from the previous step's sweep.
        buf -= dt; coyote -= dt;
        if (jumpP) buf = 0.12f;
        if (grounded) coyote = 0.1f;

        // A dash moves flat at 16.25 with no gravity, covering about 2.9 units over 0.18 s.
        if (dashT > 0) { dashT -= dt; vel = new Vector2(face * MaxFall, 0); }
        else
        {
            // Eases toward target speed at 18 a second on the ground and 9 in the air. The Min
            // prevents overshoot.
            vel.x += (dir * Speed - vel.x) * Mathf.Min(1f, (grounded ? 18 : 9) * dt);
            vel.y = Mathf.Max(vel.y - Gravity * dt, -MaxFall);
            if (inUpdraft && held)
                vel.y = Mathf.Min(vel.y + 100f * dt, 5.3f);
            // A Normal jump starts at 10.9 + 4.06 * 0.6 = 13.34 and rises about 2.85 units under
            // 31.25 gravity. Bigger forms jump higher.
            if (buf > 0 && coyote > 0) { vel.y = 10.9f + 4.06f * flame.size; buf = coyote = 0; GameAudio.Play(Snd.Jump); }
            // Releasing jump early adds 68.75 of extra fall while rising faster than 4.4, which
            // cuts the jump short.
            if (!held && vel.y > 4.4f && !inUpdraft) vel.y -= 68.75f * dt;
        }

        /// Swept move + bump resolution.
        Vector3 half = new Vector3(H, H, 0.25f);
        // Wind moves the body this step but is never stored in vel.
        float wx = (vel.x + windX) * dt;
        // The axes are swept separately so a block on one still lets the body slide along the
        // other.
        if (Sweep(Vector3.right * wx, half)) vel.x = 0;
        grounded = false;
        if (Sweep(Vector3.up * vel.y * dt, half))
        {
            // Only a downward hit counts as landing. A ceiling hit just stops the rise.
            if (vel.y < 0) grounded = true;
            vel.y = 0;
        }
        Depenetrate(half);
        var p = transform.position; p.z = 0; transform.position = p;

        if (transform.position.y < -3f) flame.Kill();                /// pit
    }

    /// The flame just grew. Find room for the bigger box: in place, then
    /// shifted right, then left (raised when grounded). If none fits, keep the
    /// old size for now and spark; the form stays, so the next step tries again.
    void Grow(float size0)
    {
        float dy = H - Flame.RadiusOf(size0);
        // The box grows around its center. When grounded, lifting by the radius gain keeps its
        // bottom on the floor.
        float lift = grounded ? dy : 0;
        Vector3 half = new Vector3(H, H, 0.25f);
        for (int i = 0; i < 3; i++)
        {
            Vector3 c = transform.position + new Vector3(i == 0 ? 0 : i == 1 ? dy : -dy, lift, 0);
            if (Fits(c, half)) { transform.position = c; return; }
        }
        flame.size = size0;
        if (Time.time >= sparkAt) { sparkAt = Time.time + 0.4f; Fx.Spark(transform.position, 6, 2f); }
    }

    /// Room for the box at c: no solid collider there and, unless the flame
    /// is small, no vent overlapping it.
    bool Fits(Vector3 c, Vector3 half)
    {
        // Shrunk by 2% so merely touching a surface does not count as blocked.
        if (Physics.CheckBox(c, half * 0.98f, Quaternion.identity, ~0, QueryTriggerInteraction.Ignore)) return false;
        if (flame.size < Flame.SmallBelow) return true;              /// small enough to stand in any updraft
        // Bounds takes a full size, so 1.96 matches the 0.98 shrink.
        Bounds b = new Bounds(c, half * 1.96f);
        foreach (var iv in Interactable.All)
            if (iv is Vent v && v.Overlaps(b)) return false;
        return true;
    }

    /// Solid overlaps the swept move could not prevent (the flame grew around
    /// its center, ...): push the body out along the shallowest axis so the
    /// press always ends. The budget keeps a deep overlap from teleporting it.
    void Depenetrate(Vector3 half)
    {
        Vector3 b = half * 0.98f;
        // At most 16 overlaps are read. Any beyond that are ignored.
        int n = Physics.OverlapBoxNonAlloc(transform.position, b, hits, Quaternion.identity, ~0, QueryTriggerInteraction.Ignore);
        float budget = 0.3f;
        for (int i = 0; i < n && budget > 0; i++)
        {
            Bounds q = hits[i].bounds;
            Vector3 p = transform.position;
            float ox = Mathf.Min(p.x + b.x, q.max.x) - Mathf.Max(p.x - b.x, q.min.x);
            float oy = Mathf.Min(p.y + b.y, q.max.y) - Mathf.Max(p.y - b.y, q.min.y);
            if (ox <= 0 || oy <= 0) continue;
            Vector3 push = ox < oy ? Vector3.right * ox * (p.x < q.center.x ? -1 : 1) : Vector3.up * oy * (p.y < q.center.y ? -1 : 1);
            push = Vector3.ClampMagnitude(push, budget);
            budget -= push.magnitude;
            transform.position += push;
        }
    }

    bool Sweep(Vector3 d, Vector3 half)
    {
        float dist = d.magnitude;
        if (dist < 1e-6f) return false;
        RaycastHit h;
        if (Physics.BoxCast(transform.position, half, d / dist, out h, Quaternion.identity, dist + Skin, ~0, QueryTriggerInteraction.Ignore))
        {
            // Stops Skin short of the hit so the next cast starts clear. Max(0) keeps a hit inside
            // the skin from moving the body backward.
            transform.position += d / dist * Mathf.Max(0, h.distance - Skin);
            return true;
        }
        transform.position += d;
        return false;
    }

}
