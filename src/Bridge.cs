/*
 * Each Bridge listens to Rope.Burned while enabled and reacts once, only to its own id. Drop
 * records every child's local position, lifts it by FallHeight with its colliders off, shows it
 * and plays a fall sound. Update lowers the children over FallTime, and Land snaps them home,
 * turns their colliders back on and kills the player if a piece lands on him.
 */
using UnityEngine;

/// <summary>
/// Pieces that drop into place when their rope burns; a piece that lands on the flame puts it out.
/// </summary>
public class Bridge : MonoBehaviour
{
    public const float FallTime = 0.4f, FallHeight = 4;
    public string id;
    public enum Kind { Wardrobe, Shelf, Log }
    public Kind kind;
    public bool Landed => t >= FallTime;

    Vector3[] home;
    float t = -1;

    void Start() { foreach (Transform k in transform) k.gameObject.SetActive(false); }   // editor preview

    void OnEnable() { Rope.Burned += Drop; }
    void OnDisable() { Rope.Burned -= Drop; }

    void Drop(string rope)
    {
        // t is 0 or more once a drop has begun, so a second burn of the same rope is ignored.
        if (rope != id || t >= 0) return;
        home = new Vector3[transform.childCount];
        for (int i = 0; i < home.Length; i++)
        {
            var c = transform.GetChild(i);
            home[i] = c.localPosition; c.localPosition += Vector3.up * FallHeight;
            foreach (var col in c.GetComponents<Collider>()) col.enabled = false;
            c.gameObject.SetActive(true);
            Fx.Steam(c.position, 3);
        }
        t = 0;
        // The sound plays at the middle child's landing spot, because that child is still lifted
        // by FallHeight.
        if (home.Length > 0) GameAudio.Play(kind == Kind.Log ? Snd.FallLog : kind == Kind.Shelf ? Snd.FallShelf : Snd.FallWardrobe,
            transform.GetChild(home.Length / 2).position - Vector3.up * FallHeight);
    }

    void Update()
    {
        if (t < 0 || t >= FallTime) return;
        t += Time.deltaTime;
        // Halfway through, u = 0.5 squares to 0.25, so a piece has fallen only a quarter of
        // FallHeight.
        float u = Mathf.Clamp01(t / FallTime); u *= u;                // it speeds up as it goes
        for (int i = 0; i < home.Length; i++)
            transform.GetChild(i).localPosition = home[i] + Vector3.up * FallHeight * (1 - u);
        if (t >= FallTime) Land();
    }

    void Land()
    {
        var p = FindFirstObjectByType<FlamePlayer>();
        // The player's box spans 1.9 times H on x and y. When no player is found it stays default,
        // and the p check keeps it unused.
        var his = p ? new Bounds(p.transform.position, new Vector3(p.H * 1.9f, p.H * 1.9f, 1f)) : default;
        for (int i = 0; i < home.Length; i++)
        {
            var c = transform.GetChild(i);
            c.localPosition = home[i];
            foreach (var col in c.GetComponents<Collider>()) col.enabled = true;
            var r = c.GetComponent<Renderer>();
            if (p && r && his.Intersects(r.bounds) && !p.flame.Dead)
            {
                p.flame.Kill(Snd.Death);
                Fx.Steam(p.transform.position, 12);
                Fx.Spark(p.transform.position, 12, 4f);
            }
        }
        // Pushes the moved transforms to the physics scene now, so queries see the landed
        // colliders in their final places.
        Physics.SyncTransforms();
    }
}
